/*
 * Loads Unity assets from the asset bundles held by VariantLoader and caches them by file name.
 * Load first checks the cache, then calls LoadFromBundles. That method tries the named bundle,
 * then the "res" bundle, then every other bundle, and stops at the first hit. Clear empties the
 * cache, so the next Load goes back to the bundles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class ResourcesManager
{
    private static ResourcesManager s_instance;
    public static ResourcesManager Instance {
        get {
            return s_instance ?? (s_instance = new ResourcesManager());
        }
    }

    /// <summary>
    /// Keys are file names only, without folders, so "UI/icon" and "Map/icon" share one cache
    /// entry.
    /// </summary>
    private readonly Dictionary<string, UnityEngine.Object> m_resources = new Dictionary<string, UnityEngine.Object>();

    public T Load<T>(string path, bool allowCache = true) where T : UnityEngine.Object {
        return Load<T>(path, null, allowCache);
    }

    //////////////////////////////////////////////////////////////////////////////
    // Bundle loader for load resources from the specified bundle
    //////////////////////////////////////////////////////////////////////////////

    public T Load<T>(string path, string bundleName, bool allowCache = true) where T : UnityEngine.Object {
        T obj = null;

        // Only the last path segment is used, both as the cache key and as the asset name searched
        // for inside bundles.
        var pathToSearch = Path.GetFileName(path);
        if (pathToSearch == null) {
            Logger.LogError("ResourcesManager: Load: pathToSearch is null for " + path);
            return null;
        }

        bool bAdded = false;

        // 1. Try find resource in cache.
        UnityEngine.Object cachedObj;
        // With allowCache false, the cache is neither read here nor written below.
        if (allowCache && m_resources.TryGetValue(pathToSearch, out cachedObj))
        {
            // The type match is exact, so asking for a base type of the cached object counts as a
            // mismatch and falls through to a bundle load.
            if (cachedObj.GetType() != typeof(T))
            { 
                Logger.LogErrorFormat("ResourcesManager: Type of requested resource {2} is {0} but type of requested resource is {1}. Do not use duplicate names!",
                    cachedObj.GetType(), typeof(T), pathToSearch);
            }
            else
            {
                obj = (T)cachedObj;
                bAdded = true;
            }
        }

        if (!bAdded)
            obj = LoadFromBundles<T>(path, pathToSearch, bundleName);

        if (allowCache && !bAdded && obj != null) {
            try {
                // After a type mismatch the key already exists, so Add throws; the object is then
                // returned without being cached.
                m_resources.Add(pathToSearch, obj);
            } catch (Exception) {
                Logger.LogErrorFormat("ResourcesManager: Duplicate resource in cache: {0}", pathToSearch);
            }
        }
        return obj;
    }

    private T LoadFromBundles<T>(string path, string pathToSearch, string bundleName) where T : UnityEngine.Object {
        // 2. Try find resource in specified bundle.
        if (bundleName != null) {
            // GetBundle returns null and logs an error for an unknown name, in which case the
            // search moves on to the res bundle.
            var bundle = VariantLoader.Instance.GetBundle(bundleName);
            if (bundle != null) {
                var bundleObj = bundle.LoadAsset<T>(pathToSearch);

                if (bundleObj != null) {
                    return bundleObj;
                }
                Logger.LogWarningFormat("ResourcesManager: File: {0} not found in predifined bundle [{1}]!",
                    path, bundleName);
            }
        }

        // 3. Try found resource in RES
        var resBundle = VariantLoader.Instance.GetResBundle();
        var obj = resBundle.LoadAsset<T>(pathToSearch);

        if (obj != null) {
            return obj;
        }

        // 4. Try find resource in other bundles.
        Logger.LogWarningFormat("ResourcesManager: File: {0} not found in RES bundle!",
            path);

        var bundles = VariantLoader.Instance.GetBundles();
        foreach (var assetBundle in bundles)
        {
            // The res bundle was already searched above, so it is skipped here.
            if (assetBundle == resBundle)
                continue;

            obj = assetBundle.LoadAsset<T>(pathToSearch);
            if (obj != null) {
                break;
            }
        }

        // Still null only when no bundle held an asset of this name and type; callers then receive
        // null.
        if (obj == null)  {
            Logger.LogErrorFormat("ResourcesManager: File: {0} not found in bundles!",
                path);
        }
        return obj;
    }

    public void Clear()
    {
        m_resources.Clear();
    }
}
