// Stand-in for PathologicalGames PoolManager: a small working pool. A SpawnPool registers itself in PoolManager.Pools
// by its poolName on Awake; Spawn instantiates a prefab or reuses a despawned instance of it; Despawn deactivates and keeps it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        public void Add(SpawnPool spawnPool) { this[spawnPool.poolName] = spawnPool; }
        public bool Remove(SpawnPool spawnPool)
        {
            SpawnPool p;
            return TryGetValue(spawnPool.poolName, out p) && ReferenceEquals(p, spawnPool) && Remove(spawnPool.poolName);
        }
    }

    // One prefab the pool can spawn (serialized on the pool).
    [Serializable]
    public class PrefabPool
    {
        public Transform prefab;
        public PrefabPool() { }
        public PrefabPool(Transform prefab) { this.prefab = prefab; }
    }

    public class SpawnPool : MonoBehaviour
    {
        // Empty: taken from the object's name without "Pool" (an object "EffectPool" makes the pool "Effect").
        public string poolName = "";
        public bool dontDestroyOnLoad;
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        // Runtime state, made on first use (never shared with a clone). Instances are compared by reference:
        // destroyed objects all compare equal to null under Unity's equality.
        [NonSerialized] Dictionary<string, Transform> _prefabs;
        [NonSerialized] List<Transform> _spawned;
        [NonSerialized] Dictionary<Transform, Transform> _prefabOf;
        [NonSerialized] Dictionary<Transform, List<Transform>> _despawned;

        // Prefabs by name.
        public Dictionary<string, Transform> prefabs { get { Init(); return _prefabs; } }

        void Init()
        {
            if (_prefabs != null) return;
            _prefabs = new Dictionary<string, Transform>();
            _spawned = new List<Transform>();
            _prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
            _despawned = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);
            AddOptions();
        }

        void AddOptions()
        {
            if (_perPrefabPoolOptions == null) return;
            foreach (var option in _perPrefabPoolOptions)
                if (option != null && option.prefab != null && !_prefabs.ContainsKey(option.prefab.name)) _prefabs[option.prefab.name] = option.prefab;
        }

        void Awake()
        {
            Init();
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() { PoolManager.Pools.Remove(this); }

        Transform PrefabNamed(string prefabName)
        {
            Transform prefab;
            if (!prefabs.TryGetValue(prefabName, out prefab)) AddOptions(); // options set after the pool woke up
            if (!_prefabs.TryGetValue(prefabName, out prefab))
                throw new KeyNotFoundException("SpawnPool " + poolName + ": no prefab named '" + prefabName + "'");
            return prefab;
        }

        public Transform Spawn(string prefabName) { return Spawn(PrefabNamed(prefabName)); }
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot) { return Spawn(PrefabNamed(prefabName), pos, rot, null); }
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent) { return Spawn(PrefabNamed(prefabName), pos, rot, parent); }
        public Transform Spawn(Transform prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity, null); }
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab, pos, rot, null); }

        // Reuses a despawned instance of the prefab if there is one, else instantiates it; parents it under parent
        // (or the pool), places it and activates it.
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            Init();
            if (!_prefabs.ContainsKey(prefab.name)) _prefabs[prefab.name] = prefab;
            List<Transform> free;
            if (!_despawned.TryGetValue(prefab, out free)) _despawned[prefab] = free = new List<Transform>();
            free.RemoveAll(t => t == null);
            for (int i = _spawned.Count - 1; i >= 0; i--) // destroyed while out
                if (_spawned[i] == null) { _prefabOf.Remove(_spawned[i]); _spawned.RemoveAt(i); }
            Transform inst;
            if (free.Count > 0)
            {
                inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                inst.SetParent(parent != null ? parent : transform, true);
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }
            else
            {
                inst = Instantiate(prefab, pos, rot, parent != null ? parent : transform);
                if (!inst.gameObject.activeSelf) inst.gameObject.SetActive(true);
            }
            _spawned.Add(inst);
            _prefabOf[inst] = prefab;
            return inst;
        }

        public void Despawn(Transform instance) { Despawn(instance, transform); }

        // Deactivates the instance, moves it under parent and keeps it for reuse.
        public void Despawn(Transform instance, Transform parent)
        {
            Init();
            int index = IndexOf(instance);
            if (index < 0)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " was not spawned by this pool");
                return;
            }
            _spawned.RemoveAt(index);
            Transform prefab = _prefabOf[instance];
            _prefabOf.Remove(instance);
            if (instance == null) return; // destroyed while out
            instance.gameObject.SetActive(false);
            instance.SetParent(parent, true);
            _despawned[prefab].Add(instance);
        }

        public bool IsSpawned(Transform instance) { Init(); return instance != null && IndexOf(instance) >= 0; }

        int IndexOf(Transform instance)
        {
            for (int i = 0; i < _spawned.Count; i++) if (ReferenceEquals(_spawned[i], instance)) return i;
            return -1;
        }

        public void DespawnAll()
        {
            Init();
            foreach (var inst in _spawned.ToArray()) Despawn(inst);
        }
    }
}
