/*
 * Triggers the shared bombExplosion effect at this position, then deactivates itself.
 */
using UnityEngine;

public class Bomb : Item
{
    public float explosionForce;

    public void Explode()
    {
        GlobalControl.bombExplosion.Explode(transform.position);
        this.gameObject.SetActive(false);
    }
}
