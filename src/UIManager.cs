/*
 * Keeps the match HUD in step with EventBus events. Start subscribes the handlers and caches the
 * child TextMeshProUGUI labels by their order in the hierarchy. Each handler rewrites the relevant
 * labels, reading win counts and max health from GameManager statics. Labels are addressed both
 * through named fields and by raw index into texts, and both rely on one child order: 0 and 1 for
 * P1 rounds and health, 2 and 3 for P2, 4 for the centre message, and 5 and 6 for bombs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    private TextMeshProUGUI[] texts;
    private TextMeshProUGUI p1rounds;
    private TextMeshProUGUI p1health;
    private TextMeshProUGUI p2rounds;
    private TextMeshProUGUI p2health;
    private TextMeshProUGUI p1bombs;
    private TextMeshProUGUI p2bombs;
    private TextMeshProUGUI endingText;
    private Subscription<PlayerHealthChangedEvent> playerHealthChangedSubscription;
    private Subscription<GameOverEvent> gameOverSubscription;
    private Subscription<LevelLoadEvent> levelLoadSubscription;
    private Subscription<PlayerDiedEvent> playerDiedSubscription;
    private Subscription<BombsChangedEvent> bombsChangedSubscription;

    // Start is called before the first frame update
    void Start()
    {
        playerHealthChangedSubscription = EventBus.Subscribe<PlayerHealthChangedEvent>(_PlayerHealthChange);
        gameOverSubscription = EventBus.Subscribe<GameOverEvent>(_GameOver);
        levelLoadSubscription = EventBus.Subscribe<LevelLoadEvent>(_LevelLoad);
        playerDiedSubscription = EventBus.Subscribe<PlayerDiedEvent>(_RoundOver);
        bombsChangedSubscription = EventBus.Subscribe<BombsChangedEvent>(_ChangeBombs);
        // The returned order follows the child hierarchy, so reordering or removing any of the
        // seven labels shifts every index below.
        texts = GetComponentsInChildren<TextMeshProUGUI>();
        
        p1rounds = texts[0];
        p1health = texts[1];
        p1bombs = texts[5];
        p2rounds = texts[2];
        p2health = texts[3];
        p2bombs = texts[6];
        endingText = texts[4];

        p1rounds.text = "P1 Rounds: " + GameManager.playerOneWins;
        p1health.text = "P1 Health: " + GameManager.maxPlayerHealth;
        p2rounds.text = "P2 Rounds: " +  GameManager.playerTwoWins;
        p2health.text = "P2 Health: " + GameManager.maxPlayerHealth;
        // Matches the 5 bombs each PlayerMovement starts with; later values come only from
        // BombsChangedEvent.
        p1bombs.text = "x5";
        p2bombs.text = "x5";
        endingText.text = "";
        
        
    }

    //Changes Heart UI Text on player change
    private void _PlayerHealthChange(PlayerHealthChangedEvent playerHealthChangedEvent)
    {
        // Any player number other than 1 is written to P2's health label at index 3.
        int correctIndex;
        if(playerHealthChangedEvent.playerNum== 1)
        {
            correctIndex = 1;
        }
        else
        {
            correctIndex = 3;
        }
        // For example, playerNum 2 with newHealthTotal 2 shows "P2 Health: 2".
        texts[correctIndex].text = "P" + playerHealthChangedEvent.playerNum + " Health: " + playerHealthChangedEvent.newHealthTotal;
    }

    //Reset UI Text
    private void _LevelLoad(LevelLoadEvent levelLoadEvent)
    {
        // Restores the start-of-round values for a new level and clears the centre message.
        texts[0].text = "P1 Rounds: " + GameManager.playerOneWins;
        texts[1].text = "P1 Health: " + GameManager.maxPlayerHealth;
        texts[2].text = "P2 Rounds: " + GameManager.playerTwoWins;
        texts[3].text = "P2 Health: " + GameManager.maxPlayerHealth;
        texts[4].text = "";
        p1bombs.text = "x5";
        p2bombs.text = "x5";
    }

    //Changes rounds and sets winning player Text
    private void _GameOver(GameOverEvent gameOverEvent)
    {
        texts[0].text = "P1 Rounds: " + GameManager.playerOneWins;
        texts[2].text = "P2 Rounds: " + GameManager.playerTwoWins;
        Debug.Log("Game Over, displaying gameover text");
        // For example, winner 1 with wins 3 and 1 shows "P1 Wins!", then "(3 - 1)", then the
        // replay prompt on separate lines.
        texts[4].text = "P" + gameOverEvent.winningPlayerNum + " Wins!\n(" + gameOverEvent.playerOneWins + " - " + gameOverEvent.playerTwoWins + ")\nPress Space to play again";
    }

    //Changes winning player Text at throwaway text at the end of the round.
    private void _RoundOver(PlayerDiedEvent playerDiedEvent)
    {
        // Once GameManager.gameOver is set, the game-over text is left in place instead of the
        // round message.
        if (!GameManager.gameOver)
        {

            Debug.Log("Round Over, displaying winner text");
            // The winner is the other of players 1 and 2; any other number leaves 0.
            int winnerPlayerNum = 0;
            if (playerDiedEvent.playerNum == 1)
            {
                winnerPlayerNum = 2;
            }
            if (playerDiedEvent.playerNum == 2)
            {
                winnerPlayerNum = 1;
            }
            // Shows roundNum minus one, so roundNum 3 with player 1 dying reads "P2 Wins Round
            // 2!".
            texts[4].text = "P" + winnerPlayerNum + " Wins Round " + (GameManager.roundNum - 1) + "!";
        }
    }

    //Update Bomb UI Text
    private void _ChangeBombs(BombsChangedEvent bombsChangedEvent)
    {
        // Only players 1 and 2 have bomb labels; other numbers change nothing.
        if(bombsChangedEvent.playerNum == 1)
        {
            p1bombs.text = "x" + bombsChangedEvent.newBombTotal;
        }
        if (bombsChangedEvent.playerNum == 2)
        {
            p2bombs.text = "x" + bombsChangedEvent.newBombTotal;
        }
    }

    private void OnDestroy()
    {
        // Releases all five subscriptions so the bus stops calling handlers whose labels are being
        // destroyed.
        EventBus.Unsubscribe(playerHealthChangedSubscription);
        EventBus.Unsubscribe(gameOverSubscription);
        EventBus.Unsubscribe(levelLoadSubscription);
        EventBus.Unsubscribe(playerDiedSubscription);
        EventBus.Unsubscribe(bombsChangedSubscription);
    }
}
