using UnityEngine;

/// <summary>
/// An item lying in the arena: the player who touches it picks it up.
/// </summary>
public class ItemPickup : MonoBehaviour
{
    public ItemType type;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerMovement player = collision.GetComponent<PlayerMovement>();
        if (player != null)
        {
            EventBus.Publish(new ItemPickedUpEvent(player.getPlayerNum(), type));
            Destroy(gameObject);
        }
    }
}
