//The events the game passes through the EventBus

public enum ItemType
{
    PhysicsSwap,
    Health,
    Bombs,
    Ricochet,
    DeathMachine
}

/// <summary>
/// Published by HasHealth when a player's hearts first reach 0. GameManager then gives the round to
/// the other player.
/// </summary>
public class PlayerDiedEvent
{
    public int playerNum;
    public PlayerDiedEvent(int playerNum) { this.playerNum = playerNum; }
}

//For one player, or -1 for all
public class LevelStartEvent
{
    public int playerNum;
    public LevelStartEvent(int playerNum) { this.playerNum = playerNum; }
}

/// <summary>
/// Carries no data. GameManager publishes it at each round start, just before LevelStartEvent(-1).
/// </summary>
public class LevelLoadEvent
{
}

/// <summary>
/// Published by ItemPickup with the number of the player who touched it and the item's type, just
/// before the item is destroyed.
/// </summary>
public class ItemPickedUpEvent
{
    public int playerNum;
    public ItemType type;
    public ItemPickedUpEvent(int playerNum, ItemType type) { this.playerNum = playerNum; this.type = type; }
}

public class BombsChangedEvent
{
    public int playerNum;
    public int newBombTotal;
    public BombsChangedEvent(int playerNum, int newBombTotal) { this.playerNum = playerNum; this.newBombTotal = newBombTotal; }
}

public class PlayerHealthChangedEvent
{
    public int playerNum;
    public int healthDelta;
    public int newHealthTotal;
    public PlayerHealthChangedEvent(int playerNum, int healthDelta, int newHealthTotal)
    {
        this.playerNum = playerNum;
        this.healthDelta = healthDelta;
        this.newHealthTotal = newHealthTotal;
    }
}

/// <summary>
/// Published once gameOver is set, when a player reaches three round wins, for example winner 1
/// with totals 3 and 1.
/// </summary>
public class GameOverEvent
{
    public int winningPlayerNum;
    public int playerOneWins;
    public int playerTwoWins;
    public GameOverEvent(int winningPlayerNum, int playerOneWins, int playerTwoWins)
    {
        this.winningPlayerNum = winningPlayerNum;
        this.playerOneWins = playerOneWins;
        this.playerTwoWins = playerTwoWins;
    }
}
