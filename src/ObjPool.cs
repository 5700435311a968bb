/*
 * Keeps named pools of reusable prefab copies, looked up by the prefab's name. Spawn takes a
 * despawned instance with that name, or instantiates the matching prefab, then places and
 * activates it. Despawn deactivates an instance and files it once for reuse. A pool is reachable
 * only after its OnEnable has registered it.
 */
using System.Collections.Generic;
using UnityEngine;

    public class ObjPool : MonoBehaviour
    {
        public string poolName;
        public GameObject[] prefabs = new GameObject[]{};

        static Dictionary<string, ObjPool> pools = new Dictionary<string, ObjPool>();

        List<Transform> despawned = new List<Transform>();

        void OnEnable()
        {
            // A later pool with the same name replaces the earlier one in the shared table.
            pools[poolName] = this;
        }

        public static Transform Spawn(string poolName, string prefabName, Vector3 position, Transform parent, bool worldPositionStays = true)
        {
            ObjPool pool = pools[poolName];
            Transform instance = pool.despawned.Find(x => x.name == prefabName);

            if (instance != null)
            {
                pool.despawned.Remove(instance);
            }
            else
            {
                instance = Instantiate(System.Array.Find(pool.prefabs, x => x.name == prefabName)).transform;
            }

            instance.SetParent(parent, worldPositionStays);
            instance.position = position;
            instance.gameObject.SetActive(true);
            return instance;
        }

        public static void Despawn(string poolName, Transform instance)
        {
            instance.gameObject.SetActive(false);

            if (!pools[poolName].despawned.Contains(instance))
                pools[poolName].despawned.Add(instance);
        }
    }
