using UnityEngine;

/// <summary>
/// Must be a child of the player; shows the raw aim half a unit from the player and hides it when
/// the stick is neutral.
/// </summary>
public class Reticle : MonoBehaviour
{
    private PlayerMovement playerMovement;
    private GameObject player;

    private SpriteRenderer spriteRenderer;
    // Start is called before the first frame update
    void Start()
    {
        player = transform.parent.gameObject;
        playerMovement = player.GetComponent<PlayerMovement>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(playerMovement.getAimValue() == Vector2.zero)
        {
            spriteRenderer.enabled = false;
        }
        else
        {
            spriteRenderer.enabled = true;
        }
        //Move Reticle based on raw aim input
        Vector2 normalized = playerMovement.getAimValue().normalized;
        // Uses the unrounded aim, so the reticle can point between the 16 directions projectiles
        // actually use.
        transform.position = player.transform.position + new Vector3(normalized.x / 2, normalized.y / 2, 0);
        
        //Rotate Reticle based on post rounding (or not rounded aim input)
        // Calculate the direction from this object to the target
        Vector2 dir = transform.position;

        // Calculate the angle of rotation based on the direction vector
        float angle = Mathf.Atan2(dir.y - player.transform.position.y, dir.x - player.transform.position.x) * Mathf.Rad2Deg;

        // Apply the rotation to the object
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);
    }
}
