using UnityEngine;

/// <summary>
/// Travels from where it was thrown to its target and explodes there, costing each player within
/// its radius a heart.
/// </summary>
public class BombBehavior : MonoBehaviour
{
    private float bombSpeed = 10;
    private float explosionRadius = 1.5f;
    private int bombDamage = -1;
    private int explosionScale = 6;
    private Vector3 targetPosition;

    //Explosion Prefab
    public Explosion bombExplosion;

    public void setTargetPosition(Vector3 newTargetPosition)
    {
        targetPosition = newTargetPosition;
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, bombSpeed * Time.deltaTime);
        if (transform.position == targetPosition)
        {
            Instantiate(bombExplosion, transform.position, Quaternion.identity).setSize(explosionScale);
            ProjectileBehavior.DamagePlayersInRadius(transform.position, explosionRadius, bombDamage);
            Destroy(gameObject);
        }
    }
}
