using UnityEngine;

/// <summary>
/// A blast, scaled to its size, that removes itself shortly after it appears.
/// </summary>
public class Explosion : MonoBehaviour
{
    private float lifetime = .5f;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }

    public void setSize(float size)
    {
        transform.localScale = new Vector3(size, size, 1);
    }
}
