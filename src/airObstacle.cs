/*
 * Returns this obstacle to the PoolBoss pool once it falls more than 50 units behind player along
 * z.
 */
using UnityEngine;

public class airObstacle : MonoBehaviour
{
    public Transform player;
    private void Update()
    {
        if (player)
        {
            if (transform.position.z < player.position.z - 50)
            { 
                DarkTonic.PoolBoss.PoolBoss.Despawn(transform); 
            }
        }
    }
}
