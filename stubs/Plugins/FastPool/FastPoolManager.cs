// Stands in for the FastPool asset's FastPoolManager: the scene object that owns the pools, one per prefab.
// The static calls use the live manager, making a "[FastPoolManager]" object when there is none.
using System.Collections.Generic;
using UnityEngine;

public class FastPoolManager : MonoBehaviour
{
    private static FastPoolManager s_instance;

    private readonly Dictionary<int, FastPool> m_pools = new Dictionary<int, FastPool>();

    /// <summary>The live manager, or null when there is none.</summary>
    public static FastPoolManager Instance
    {
        get { return s_instance != null ? s_instance : null; }
    }

    /// <summary>The pools, by the prefab's instance id.</summary>
    public Dictionary<int, FastPool> Pools
    {
        get { return m_pools; }
    }

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(s_instance, this))
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Makes the pool for prefab (or returns the one it has). With warmOnLoad, preloadCount copies are
    /// made at once; capacity caps the copies kept (0: no cap).
    /// </summary>
    public static FastPool CreatePool(GameObject prefab, bool warmOnLoad = true, int preloadCount = 0, int capacity = 0)
    {
        FastPoolManager manager = EnsureInstance();
        FastPool pool;
        if (manager.m_pools.TryGetValue(prefab.GetInstanceID(), out pool))
        {
            return pool;
        }
        pool = new FastPool(manager, prefab, capacity);
        manager.m_pools.Add(prefab.GetInstanceID(), pool);
        if (warmOnLoad && preloadCount > 0)
        {
            pool.Preload(preloadCount);
        }
        return pool;
    }

    /// <summary>The pool for prefab; made (empty) when missing and createIfNotExists, else null.</summary>
    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        if (prefab == null)
        {
            Debug.LogError("FastPoolManager.GetPool: prefab is null");
            return null;
        }
        FastPool pool;
        if (s_instance != null && s_instance.m_pools.TryGetValue(prefab.GetInstanceID(), out pool))
        {
            return pool;
        }
        return createIfNotExists ? CreatePool(prefab, false, 0, 0) : null;
    }

    /// <summary>Destroys the copies the pool keeps and forgets the pool.</summary>
    public static void DestroyPool(FastPool pool)
    {
        if (pool == null)
        {
            return;
        }
        pool.ClearCache();
        FastPool known;
        if (s_instance != null && s_instance.m_pools.TryGetValue(pool.PrefabId, out known) && ReferenceEquals(known, pool))
        {
            s_instance.m_pools.Remove(pool.PrefabId);
        }
    }

    private static FastPoolManager EnsureInstance()
    {
        if (s_instance == null)
        {
            new GameObject("[FastPoolManager]").AddComponent<FastPoolManager>();
        }
        return s_instance;
    }
}
