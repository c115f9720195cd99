using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Runs the two-player match: spawns a player on each of the first two gamepads, starts each round,
/// counts round wins and ends the match at three; Space then plays again.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static int playerOneWins;
    public static int playerTwoWins;
    public static int maxPlayerHealth = 3;
    public static int roundNum;
    public static bool gameOver;

    private int winningRounds = 3;
    private int startingBombs = 5;
    private float roundPause = 3f;

    public GameObject playerPrefab;
    private GameObject[] players = new GameObject[2];
    private Vector3[] spawnPositions = { new Vector3(-7.5f, -4.0f, 0), new Vector3(7.5f, -4.0f, 0) };
    private Color[] playerColors = { Color.cyan, Color.red };
    private Subscription<PlayerDiedEvent> playerDiedSubscription;

    //Subscribed in Awake, so the wins and round are counted before UIManager's handler runs
    private void Awake()
    {
        playerDiedSubscription = EventBus.Subscribe<PlayerDiedEvent>(_PlayerDied);
    }

    void Start()
    {
        //Create players, one on each gamepad
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = Instantiate(playerPrefab, spawnPositions[i], Quaternion.identity);
            players[i].GetComponent<SpriteRenderer>().color = playerColors[i];
            players[i].GetComponent<PlayerMovement>().setPlayerNum(i + 1);
            players[i].GetComponent<PlayerInput>().SwitchCurrentControlScheme("PlayerControls", Gamepad.all[i]);
            players[i].GetComponent<PlayerMovement>().setMovementType(PlayerMovement.MovementType.Platformer);
        }
        newMatch();
    }

    //Starts a match from 0 - 0
    private void newMatch()
    {
        playerOneWins = 0;
        playerTwoWins = 0;
        roundNum = 1;
        gameOver = false;
        startRound();
    }

    //Puts both players back on their spawns with full hearts and bombs, then gives them control
    private void startRound()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].transform.position = spawnPositions[i];
            HasHealth playerHealth = players[i].GetComponent<HasHealth>();
            playerHealth.ChangeHearts(maxPlayerHealth - playerHealth.GetHearts());
            PlayerMovement playerMovement = players[i].GetComponent<PlayerMovement>();
            playerMovement.changeBombCount(startingBombs - playerMovement.getBombCount());
        }
        EventBus.Publish(new LevelLoadEvent());
        EventBus.Publish(new LevelStartEvent(-1));
    }

    //The other player wins the round; the match ends at three wins
    private void _PlayerDied(PlayerDiedEvent playerDiedEvent)
    {
        int winnerPlayerNum = playerDiedEvent.playerNum == 1 ? 2 : 1;
        if (winnerPlayerNum == 1)
        {
            playerOneWins++;
        }
        else
        {
            playerTwoWins++;
        }
        roundNum++;
        if (playerOneWins == winningRounds || playerTwoWins == winningRounds)
        {
            gameOver = true;
            EventBus.Publish(new GameOverEvent(winnerPlayerNum, playerOneWins, playerTwoWins));
        }
        else
        {
            StartCoroutine(nextRound());
        }
    }

    private IEnumerator nextRound()
    {
        yield return new WaitForSeconds(roundPause);
        startRound();
    }

    //Play again with spacebar once the match is over
    void Update()
    {
        if (gameOver && Keyboard.current.spaceKey.wasPressedThisFrame)
        {
            newMatch();
        }
    }

    private void OnDestroy()
    {
        EventBus.Unsubscribe(playerDiedSubscription);
    }
}
