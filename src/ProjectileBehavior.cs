using UnityEngine;

/// <summary>
/// Flies along its local right axis at a fixed speed; explodes on players or walls, or bounces once
/// off a wall when ricochet is set.
/// </summary>
public class ProjectileBehavior : MonoBehaviour
{
    //Projectile stats
    private float projectileSpeed = 10;
    private float explosionRadius = 1;
    /// <summary>
    /// Negative because ChangeHearts takes a delta; each hit removes one heart.
    /// </summary>
    private int projectileDamage = -1;
    private int explosionScale = 4;
    
    private Rigidbody2D rb2d;
    Subscription<PlayerDiedEvent> playerDiedSubscription;

    private bool ricochet = false;

    //Used for bounce reflection
    private Vector3 lastVelocity = Vector3.zero;

    //Explosion Prefab
    public Explosion projectileExplosion;
    
    /// <summary>
    /// Velocity is set in Start, so setRicochet called right after Instantiate is already in place
    /// before the first wall contact.
    /// </summary>
    private void Start()
    {
        //Subscribing EventBus
        playerDiedSubscription = EventBus.Subscribe<PlayerDiedEvent>(_PlayerDied);

        rb2d = GetComponent<Rigidbody2D>();
        //Start when spawned
        rb2d.velocity = projectileSpeed * transform.right;
    }

    //On collision with a player or wall..
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //If the collision is a player..
        if(collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            //Explode (no bounce)
            //Unsubscribe from event
            EventBus.Unsubscribe(playerDiedSubscription);
            
            //Create Explosion, and scale it
            Instantiate(projectileExplosion, transform.position, Quaternion.identity).setSize(explosionScale);
            //Delete this projectile
            Destroy(gameObject);

        }
        //If the collision is Walls..
        if (collision.gameObject.layer == LayerMask.NameToLayer("StageWalls") && !ricochet)
        {
            //Stop movement
            rb2d.velocity = Vector2.zero;
            
            //Create explosion & Change scale
            Instantiate(projectileExplosion, transform.position, Quaternion.identity).setSize(explosionScale);
            
            DamagePlayersInRadius(transform.position, explosionRadius, projectileDamage);

            //Unsubscribe from Event
            EventBus.Unsubscribe(playerDiedSubscription);

            //Delete projectile
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Reflects the velocity from the previous Update because by this callback the physics contact
    /// has already changed rb2d.velocity.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        //If we have the Ricochet item powerup, and we hit a wall..
        if(collision.gameObject.layer == LayerMask.NameToLayer("StageWalls") && ricochet)
        {
            //No longer ricochet
            ricochet = false;
            
            //Get contact point
            ContactPoint2D contact =  collision.contacts[0];

            //Get normal "direction" of wall from the point of contact
            Vector2 normal = contact.normal;

            //Bounce the projectile
            Vector3 newVector = Vector3.Reflect(lastVelocity.normalized, normal);
            // The speed is reset to 10 so the bounce never loses or gains speed.
            rb2d.velocity = newVector.normalized * projectileSpeed;
        }
    }


    //Costs every player within the radius of the position the damage (BombBehavior's blast too)
    public static void DamagePlayersInRadius(Vector3 position, float radius, int damage)
    {
        //Find enemy player (multiple if we have more players
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        
        //For each enemy player..
        foreach(GameObject player in players)
        {
            //If within explosion radius..
            if(Vector3.Distance(position, player.transform.position) <= radius)
            {
                //Take damage.
                HasHealth playerHealth = player.GetComponent<HasHealth>();
                if (playerHealth != null)
                {
                    playerHealth.ChangeHearts(damage);
                    EventBus.Publish(new PlayerHealthChangedEvent(player.GetComponent<PlayerMovement>().getPlayerNum(), damage, playerHealth.GetHearts()));
                }
            }
        }
    }


    //Player Died Event Handler
    private void _PlayerDied(PlayerDiedEvent playerDiedEvent)
    {
        Debug.Log("Player is dead, destroying projectile");
        //Stop movement
        rb2d.velocity = Vector2.zero;
        
        //Unsubscribe from event
        EventBus.Unsubscribe(playerDiedSubscription);

        //Delete Projectile
        Destroy(gameObject);
    }

    public void setRicochet(bool value)
    {
        ricochet = value;
    }

    private void OnDestroy()
    {
        EventBus.Unsubscribe(playerDiedSubscription);
    }

    //Update Last Velocity
    private void Update()
    {
        // Saved every frame for the reflection in OnCollisionEnter2D.
        lastVelocity = rb2d.velocity;
    }
}
