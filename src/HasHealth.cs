using UnityEngine;

/// <summary>
/// A player's hearts; the change that brings them to 0 publishes the player's death.
/// </summary>
public class HasHealth : MonoBehaviour
{
    private int hearts = GameManager.maxPlayerHealth;

    public int GetHearts() { return hearts; }

    public void ChangeHearts(int heartDelta)
    {
        bool alive = hearts > 0;
        hearts = Mathf.Max(hearts + heartDelta, 0);
        if (alive && hearts == 0)
        {
            EventBus.Publish(new PlayerDiedEvent(GetComponent<PlayerMovement>().getPlayerNum()));
        }
    }
}
