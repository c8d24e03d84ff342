// Stand-in for Dark Tonic's PoolBoss: spawns copies of a prefab, and reuses the ones that were
// despawned instead of making new ones.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.PoolBoss
{
    public static class PoolBoss
    {
        private static readonly Dictionary<Transform, Stack<Transform>> despawned = new Dictionary<Transform, Stack<Transform>>();
        private static readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

        public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation)
        {
            if (despawned.TryGetValue(transToSpawn, out Stack<Transform> pool))
            {
                while (pool.Count > 0)
                {
                    Transform reused = pool.Pop();
                    if (reused)
                    {
                        // A reused object gets the new position but keeps its old rotation in this
                        // stub; PoolBoss places it with the given rotation too.
                        reused.position = position;
                        reused.gameObject.SetActive(true);
                        return reused;
                    }
                }
            }
            Transform spawned = Object.Instantiate(transToSpawn, position, rotation);
            prefabOf[spawned] = transToSpawn;
            return spawned;
        }

        /// <summary>Deactivates the object; one that this pool spawned waits there for reuse.</summary>
        public static void Despawn(Transform transToDespawn)
        {
            System.Console.WriteLine("[PoolBoss] despawned " + transToDespawn.gameObject.name);
            transToDespawn.gameObject.SetActive(false);
            if (prefabOf.TryGetValue(transToDespawn, out Transform prefab))
            {
                if (!despawned.ContainsKey(prefab))
                {
                    despawned[prefab] = new Stack<Transform>();
                }
                despawned[prefab].Push(transToDespawn);
            }
        }
    }
}
