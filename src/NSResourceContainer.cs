/*
 * Generic key-to-asset lookup backed by a serialized list of linker entries and a lazily built
 * dictionary. The first call to GetResourceByType or AddOrReplace builds the dictionary from the
 * list. After that the list is not read again, so later list edits stay unseen until CachedPrefabs
 * is reset to null. AddOrReplace changes only the dictionary, never the serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NSResourceContainer<K, V, T> where V : Object where T : NSResourceLinker<K, V>
{
    private Dictionary<K, V> cachedPrefabs;
    [SerializeField]
    private List<T> prefabsLinkers = new List<T>();

    public Dictionary<K, V> CachedPrefabs
    {
        get
        {
            return cachedPrefabs;
        }
        set
        {
            cachedPrefabs = value;
        }
    }
    public List<T> PrefabsLinkers
    {
        get
        {
            return prefabsLinkers;
        }
        set
        {
            prefabsLinkers = value;
        }
    }
    public virtual V GetResourceByType(K targetType)
    {
        if (cachedPrefabs == null)
        {
            UpdateCache();
        }
        // Unknown keys return null rather than throwing, but a null key throws from ContainsKey.
        return cachedPrefabs.ContainsKey(targetType) ? cachedPrefabs[targetType] : null;
    }
    public virtual void AddOrReplace(K targetType, V prefab)
    {
        if (cachedPrefabs == null)
        {
            UpdateCache();
        }
        if (cachedPrefabs.ContainsKey(targetType))
        {
            cachedPrefabs[targetType] = prefab;
        }
        else
        {
            cachedPrefabs.Add(targetType, prefab);
        }
    }
    private void UpdateCache()
    {
        cachedPrefabs = new Dictionary<K, V>();
        for (int i = 0; i < prefabsLinkers.Count; i++)
        {
            // When two entries share a key, the earlier one wins and the later one is logged and
            // skipped; for example, entries a→X then a→Y cache a→X.
            if (cachedPrefabs.ContainsKey(prefabsLinkers[i].CurrentType))
            {
                Debug.LogError("ICON MANAGER ContainsKey: " + i + " " + prefabsLinkers[i].CurrentType);
                continue;
            }
            cachedPrefabs.Add(prefabsLinkers[i].CurrentType, prefabsLinkers[i].Resource);
        }
    }
}
