// Stands in for the FastPool asset's FastPool: a pool of copies of one prefab. FastInstantiate hands out a
// cached copy (re-activated) or a new Object.Instantiate clone; FastDestroy deactivates a copy and keeps it
// for the next FastInstantiate (moved under the FastPoolManager when ParentOnCache is set). Copies are told
// about both through NotificationType (Interface: every IFastPoolItem component in the copy's hierarchy).
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    private const string ON_INSTANTIATE = "OnFastInstantiate";
    private const string ON_DESTROY = "OnFastDestroy";

    private readonly Stack<GameObject> m_cache = new Stack<GameObject>();
    private readonly FastPoolManager m_manager;

    /// <summary>How copies are told they were taken from or given back to the pool.</summary>
    public PoolItemNotificationType NotificationType;

    /// <summary>Whether a copy given back is moved under the pool manager (else it stays where it is).</summary>
    public bool ParentOnCache;

    /// <summary>Most copies kept for reuse; 0 keeps them all. Copies past it are destroyed.</summary>
    public int Capacity;

    internal FastPool(FastPoolManager manager, GameObject prefab, int capacity)
    {
        m_manager = manager;
        SourcePrefab = prefab;
        PrefabId = prefab.GetInstanceID();
        Capacity = capacity;
    }

    public GameObject SourcePrefab { get; private set; }

    internal int PrefabId { get; private set; }

    /// <summary>Copies waiting in the pool.</summary>
    public int Cached
    {
        get { return m_cache.Count; }
    }

    public GameObject FastInstantiate(Transform parent = null)
    {
        GameObject go = Take();
        if (parent != null || go.transform.parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return Activate(go);
    }

    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        GameObject go = Take();
        if (parent != null || go.transform.parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.position = position;
        go.transform.rotation = rotation;
        return Activate(go);
    }

    public void FastDestroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        Notify(go, ON_DESTROY);
        if (Capacity > 0 && m_cache.Count >= Capacity)
        {
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        if (ParentOnCache && m_manager != null)
        {
            go.transform.SetParent(m_manager.transform, false);
        }
        m_cache.Push(go);
    }

    public void FastDestroy<T>(T component) where T : Component
    {
        if (component != null)
        {
            FastDestroy(component.gameObject);
        }
    }

    /// <summary>Makes count copies now and keeps them inactive in the pool.</summary>
    public void Preload(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go = NewCopy();
            go.SetActive(false);
            if (m_manager != null)
            {
                go.transform.SetParent(m_manager.transform, false);
            }
            m_cache.Push(go);
        }
    }

    /// <summary>Destroys the copies waiting in the pool.</summary>
    public void ClearCache()
    {
        while (m_cache.Count > 0)
        {
            GameObject go = m_cache.Pop();
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
    }

    private GameObject Take()
    {
        while (m_cache.Count > 0)
        {
            GameObject cached = m_cache.Pop();
            // A copy destroyed while cached (e.g. with its parent on a scene change) is dropped.
            if (cached != null)
            {
                return cached;
            }
        }
        return NewCopy();
    }

    private GameObject NewCopy()
    {
        return Object.Instantiate(SourcePrefab);
    }

    private GameObject Activate(GameObject go)
    {
        go.SetActive(true);
        Notify(go, ON_INSTANTIATE);
        return go;
    }

    private void Notify(GameObject go, string message)
    {
        switch (NotificationType)
        {
            case PoolItemNotificationType.Interface:
                foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    IFastPoolItem item = behaviour as IFastPoolItem;
                    if (item != null)
                    {
                        if (message == ON_INSTANTIATE)
                        {
                            item.OnFastInstantiate();
                        }
                        else
                        {
                            item.OnFastDestroy();
                        }
                    }
                }
                break;
            case PoolItemNotificationType.SendMessage:
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                break;
            case PoolItemNotificationType.BroadcastMessage:
                go.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }
}
