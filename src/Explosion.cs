/*
 * Moves this object to the given point, then plays its particle system.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public void Explode(Vector3 position)
    {
        transform.position = position;
        GetComponent<ParticleSystem>().Play();
    }
}
