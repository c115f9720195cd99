/*
 * Drives one player's character from Input System messages. The On* handlers store the movement
 * and aim vectors, and each physics step applies them to the Rigidbody2D in one of two ways: as
 * full 2D velocity, or as horizontal velocity with gravity plus a ground-checked jump. Controls
 * are off from Awake until a LevelStartEvent arrives, which also sets gravity and speed for the
 * current movement type, so setMovementType must run before that event to take effect. Any
 * PlayerDiedEvent turns controls off again. Shots and bombs share the cooldown timers counted down
 * in FixedUpdate, and item pickups change bomb count, ricochet and fire rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Chooses which routine FixedUpdate runs and what _StartLevel applies: Platformer gets
    /// gravityScale 10, speed 300 and jumping, while FreeRoam gets zero gravity and speed 225.
    /// </summary>
    public enum MovementType
    {
        Platformer,
        FreeRoam
    }
    /// <summary>
    /// Awake resets this to 300 and _StartLevel to 300 or 225, so the inspector value is replaced
    /// before play.
    /// </summary>
    [SerializeField]
    private float playerMovementSpeed = 300;
    [SerializeField]
    private float jumpForce = 25;
    /// <summary>
    /// Length of the downward ground probe; StageWalls within 1 unit of the pivot counts as
    /// grounded.
    /// </summary>
    private float raycastDistance = 1f;

    /// <summary>
    /// Seconds between shots; DeathMachine drops it to 0 for deathMachineTimer seconds, then
    /// restores .3.
    /// </summary>
    private float shootingCooldown = .3f;
    private float deathMachineTimer = 8f;
    private float bombCooldown = .5f;
    /// <summary>
    /// Longest bomb throw: the trigger value times 6, so a half-pressed trigger of 0.5 targets 3
    /// units away.
    /// </summary>
    private float bombScaleDistance = 6f;

    private bool playerControls;

    private int playerNum;
    [SerializeField]
    private Rigidbody2D rb2d;

    //Movement Variables
    private Vector2 movementInputValue;
    /// <summary>
    /// Refreshed only by platformerMovementLogic and read only by OnJump, which also requires
    /// Platformer mode.
    /// </summary>
    private bool isGrounded;
    private LayerMask groundLayer;
    private Vector2 aimInputValue;

    private float shootingTimer;
    private float triggerPressure;
    private bool bulletRocochet;

    /// <summary>
    /// Starts at 5, matching the "x5" labels UIManager shows at start.
    /// </summary>
    private int numBombs = 5;
    private float bombTimer;

    /// <summary>
    /// Defaults to Platformer, the enum's first (zero) member, until setMovementType is called.
    /// </summary>
    private MovementType movementType;

    public ProjectileBehavior BulletPrefab;
    public BombBehavior BombPrefab;
    private Subscription<PlayerDiedEvent> playerDiedSubscription;
    private Subscription<LevelStartEvent> levelStartSubscription;
    private Subscription<ItemPickedUpEvent> itemPickedUpSubscription;


    //Get Layer Mask, set PlayerControls to false
    private void Awake()
    {
        // Subscribing in Awake, which Instantiate runs immediately, lets a LevelStartEvent
        // published right after spawning reach this player.
        playerDiedSubscription = EventBus.Subscribe<PlayerDiedEvent>(_PlayerDied);
        levelStartSubscription = EventBus.Subscribe<LevelStartEvent>(_StartLevel);
        itemPickedUpSubscription = EventBus.Subscribe<ItemPickedUpEvent>(_ItemPickedUp);
        groundLayer = LayerMask.GetMask("StageWalls");
        playerMovementSpeed = 300f;
        jumpForce = 25f;
        playerControls = false;
    }


    //Gets Input Values for movement and aiming
    private void OnMovement(UnityEngine.InputSystem.InputValue value) { movementInputValue = value.Get<Vector2>(); }
    private void OnAim(UnityEngine.InputSystem.InputValue value) { aimInputValue = value.Get<Vector2>(); }
    public Vector2 getAimValue() { return aimInputValue; }

    /// <summary>
    /// Snaps a vector to the nearest multiple of 22.5 degrees (16 directions) and returns unit
    /// length. For example, (1, 0.3) is about 16.7 degrees, 16.7/22.5 rounds to 1, giving 22.5
    /// degrees and about (0.924, 0.383). Zero is returned unchanged so no aim stays "no direction".
    /// </summary>
    public static Vector2 RoundVectorToDirection(Vector2 vector)
    {
        if (vector == Vector2.zero)
        {
            return vector;
        }
        float deg = Mathf.Round(Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg / 22.5f) * 22.5f;
        float rad = deg * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)).normalized;
    }


    //Moves Player based on joystick input
    private void freeRoamMovementLogic()
    {
        // Velocity is set outright, so the player stops when the stick is released; full stick at
        // 300 with a 0.02 s step gives 6 units per second.
        Vector2 newVelocity = (movementInputValue * playerMovementSpeed * Time.fixedDeltaTime);
        rb2d.velocity = newVelocity;
    }
    //Moves Player based on joystick input
    private void platformerMovementLogic()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, raycastDistance, groundLayer);
        Debug.DrawRay(transform.position, Vector2.down * raycastDistance, Color.red);
        isGrounded = hit.collider != null;
        Vector2 newVelocity = (movementInputValue * playerMovementSpeed * Time.fixedDeltaTime);
        // Only the horizontal input is used; the current vertical velocity is kept so gravity and
        // jumps are not overwritten.
        newVelocity = new Vector2(newVelocity.x, rb2d.velocity.y);

        rb2d.velocity = newVelocity;
    }
        //Called every fixed frame
        private void FixedUpdate()
    { 
        //If Player controls are enabled..
        if (playerControls)
        {
            //..base movement off of which gamemode  we are in.
            if (movementType == MovementType.Platformer)
            {
                platformerMovementLogic();
            }
            else
            {
                freeRoamMovementLogic();
            }
            //Reduce Timer based on Time
            if (shootingTimer >= 0)
            {
                // Inside FixedUpdate Time.deltaTime returns the fixed step, and both timers only
                // tick while controls are enabled.
                shootingTimer -= Time.deltaTime;
            }
            if (bombTimer >= 0)
            {
                bombTimer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Only stores the mode; gravity and speed change at the next LevelStartEvent.
    /// </summary>
    public void setMovementType(MovementType newMovementType)
    {
        movementType = newMovementType;
    }
    public MovementType getMovementType() { return movementType; }

    /// <summary>
    /// Ignores the event's contents, so every LevelStartEvent re-enables this player with the
    /// current mode's settings.
    /// </summary>
    private void _StartLevel(LevelStartEvent levelStartEvent)
    {
        
        //Setting the jumping and gravity values for different gamemodes
        if (movementType == MovementType.Platformer)
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = 10;
            playerMovementSpeed = 300f;
        }
        else
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = 0;
            playerMovementSpeed = 225f;
        }
        
        playerControls = true;
    }

    //Jump for platformer mode
    private void OnJump(UnityEngine.InputSystem.InputValue value)
    {
        if(playerControls && movementType == MovementType.Platformer)
        {
            if (isGrounded)
            {
                // Replaces any falling speed with an upward speed of 25 rather than adding to it.
                rb2d.velocity = new Vector2(rb2d.velocity.x, jumpForce);
            }
        }
    }

    private void OnThrowBomb(UnityEngine.InputSystem.InputValue value)
    {
        // Stored before the checks because throwBomb reads this field after its delay, not the
        // value at the time of the press.
        triggerPressure = value.Get<float>();
        if (playerControls)
        {
            if (bombTimer <= 0f)
            {
                if (numBombs > 0)
                {
                    // The count drops and is published at once, 0.05 s before the bomb actually
                    // spawns.
                    bombTimer = bombCooldown;
                    numBombs--;
                    EventBus.Publish(new BombsChangedEvent(playerNum, numBombs));

                    StartCoroutine(throwBomb());
                }
            }
        }
    }
    /// <summary>
    /// After a short wait, spawns a bomb at the player and aims it at the snapped aim direction
    /// times trigger distance. With the aim snapped right and pressure 0.5, the target is 3 units
    /// right; with no aim the direction is zero and the target is the player's own position.
    /// </summary>
    private IEnumerator throwBomb()
    {
        yield return new WaitForSeconds(.05f);
        float scaledTriggerDistance = (triggerPressure * bombScaleDistance);
        Debug.Log("Using " + scaledTriggerDistance + " as scaled Trigger Distance");
        BombBehavior bomb = Instantiate(BombPrefab, transform.position, Quaternion.identity).GetComponent<BombBehavior>();
        bomb.setTargetPosition(GetScaledPosition(RoundVectorToDirection(aimInputValue), scaledTriggerDistance));

    }
    //Gets a position away from the player in the given direction, scaled by the given distance
    private Vector3 GetScaledPosition(Vector2 direction, float distance)
    {
        Vector3 offset = new Vector3(direction.x, direction.y, 0) * distance;
        return transform.position + offset;
    }
    //Shoot function
    private void OnShoot(UnityEngine.InputSystem.InputValue value)
    {
        if(playerControls)
        {
            if(shootingTimer <= 0)
            {
                // With no aim there is no shot, and the cooldown is left untouched.
                if(aimInputValue != Vector2.zero)
                {
                    shootingTimer = shootingCooldown;
                    Vector2 direction = RoundVectorToDirection(aimInputValue).normalized;
                    // The bullet spawns 1/1.6 = 0.625 units out along the snapped direction.
                    Vector3 spawnPosition = gameObject.transform.position + new Vector3(direction.x / 1.6f, direction.y / 1.6f, 0);
                    // The rotation makes the bullet's transform.right point along the direction,
                    // which ProjectileBehavior uses as its launch velocity.
                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    Quaternion spawnRotation = Quaternion.Euler(0f, 0f, angle);
                    ProjectileBehavior bullet = Instantiate(BulletPrefab.gameObject, spawnPosition, spawnRotation).GetComponent<ProjectileBehavior>();
                    // Ricochet stays on for every later bullet until _PlayerDied clears it.
                    if (bulletRocochet) { bullet.setRicochet(true); }
                }

            }
        }
    }

    //Kills player controls upon death
    private void _PlayerDied(PlayerDiedEvent playerDiedEvent)
    {
        // Runs on any player's death, not just this one, freezing this player in place with
        // gravity off.
        gameObject.GetComponent<Rigidbody2D>().gravityScale = 0;
        rb2d.velocity = Vector2.zero;
        playerControls = false;
        bulletRocochet = false;
    }

    //Returns Player #
    public int getPlayerNum() { return playerNum; }
    public int getBombCount() { return numBombs; }
    /// <summary>
    /// Unlike the pickup path, this publishes no BombsChangedEvent.
    /// </summary>
    public void changeBombCount(int bombDelta)
    {
        numBombs += bombDelta;
    }

    //Sets Player #
    public void setPlayerNum(int newPlayerNum)
    {
        playerNum = newPlayerNum;
    }

    private void _ItemPickedUp(ItemPickedUpEvent itemPickedUpEvent)
    {
        // Pickups by other players are ignored; PhysicsSwap and Health need nothing from this
        // component.
        if (itemPickedUpEvent.playerNum == playerNum)
        {
            switch (itemPickedUpEvent.type)
            {
                case ItemType.PhysicsSwap:
                    break;
                case ItemType.Health:
                    break;
                case ItemType.Bombs:
                    numBombs += 5;
                    EventBus.Publish(new BombsChangedEvent(playerNum, numBombs));
                    break;
                case ItemType.Ricochet:
                    bulletRocochet = true;
                    break;
                case ItemType.DeathMachine:
                    // Overlapping pickups each start a coroutine, and the first to finish restores
                    // the .3 cooldown.
                    StartCoroutine(DeathMachine());
                    break;
                default:
                    break;

            }
        }
    }
    private IEnumerator DeathMachine()
    {
        shootingCooldown = 0f;
        yield return new WaitForSeconds(deathMachineTimer);
        shootingCooldown = .3f;
        yield return null;
    }
    public void setPlayerMovementSpeed(float newSpeed)
    {
        playerMovementSpeed = newSpeed;
    }

    private void OnDestroy()
    {
        // Releases the three subscriptions so the EventBus stops calling handlers on a destroyed
        // object.
        EventBus.Unsubscribe(playerDiedSubscription);
        EventBus.Unsubscribe(levelStartSubscription);
        EventBus.Unsubscribe(itemPickedUpSubscription);
    }
}
