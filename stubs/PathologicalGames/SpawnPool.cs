// Stand-in for the PathologicalGames pooling package (not available here): a small pool written
// from its callers in this project.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    [System.Serializable]
    public class PrefabPool
    {
        public Transform prefab;
    }

    /// <summary>Spawn reuses a despawned copy of the prefab or makes one; Despawn hides it and keeps it.</summary>
    public class SpawnPool : MonoBehaviour
    {
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();
        public List<Transform> _spawned = new List<Transform>();
        private readonly List<Transform> despawned = new List<Transform>();
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

        public Transform Spawn(Transform prefab)
        {
            Transform instance = despawned.Find(t => t != null && prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
            }
            else
            {
                instance = Instantiate(prefab, transform);
                instance.name = prefab.name;
                prefabOf[instance] = prefab;
            }
            instance.gameObject.SetActive(true);
            _spawned.Add(instance);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!_spawned.Remove(instance))
            {
                Debug.Log("SpawnPool " + name + ": " + instance.name + " was not spawned here");
                return;
            }
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
