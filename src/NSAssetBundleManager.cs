/*
 * Wraps the AssetBundles manager with callback-style loading: each public method starts a
 * coroutine on this component and reports its result through an Action. Init must come first; it
 * sets the StreamingAssets source, runs the manifest request, applies the variants and only then
 * calls back. Asset loads first make sure the bundle is loaded and its asset paths are cached by
 * file name, then find the asset by name plus extension and load it by full path. Failed loads
 * skip the callback, and the asset loads log a message.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NSAssetBundleManager : MonoBehaviour
{

    /// <summary>
    /// The property setter pushes the variants to AssetBundleManager.ActiveVariants at once, but
    /// Init writes the field directly, so they take effect only when Initialize reaches its
    /// ActiveVariants line.
    /// </summary>
    private string[] currentVariants;
    public string[] CurrentVariants
    {
        get { return currentVariants; }
        set { currentVariants = value; AssetBundleManager.ActiveVariants = currentVariants; }
    }

    //Map bundle name to a dictionary of assetname : bundlepath
    private Dictionary<string, Dictionary<string, string>> cachedBundlesMap = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Call this before any load method; onComplete runs after Initialize has finished, including
    /// its one-second wait.
    /// </summary>
    public void Init(string[] variants, Action onComplete)
    {
        currentVariants = variants;
        StartCoroutine(Initialize(onComplete));
    }

    /// <summary>
    /// onComplete runs only if LoadLevelAsync returns an operation and that operation finishes.
    /// </summary>
    public void LoadSceneAsync(string bundleName, string sceneName, Action onComplete, bool isAdditive = false)
    {
        StartCoroutine(LoadSceneAsyncCoroutine(bundleName, sceneName, onComplete, isAdditive));
    }

    public void LoadObject<T>(string bundleName, string assetName, string postfix, Action<T> onComplete) where T : UnityEngine.Object
    {
        StartCoroutine(LoadObjectCoroutine<T>(bundleName,assetName,postfix,onComplete));
    }

    public void LoadPrefab(string bundleName, string assetName, Action<GameObject> onComplete)
    {
        // Names are matched as assetName + postfix against the cached file names, so "car" here
        // looks up "car.prefab".
        LoadObject(bundleName, assetName,".prefab",onComplete);        
    }

    public void LoadSprite(string bundleName, string assetName, Action<Sprite> onComplete)
    {
        // Only ".png" files are matched, so a sprite stored in another format is not found.
        LoadObject(bundleName, assetName, ".png", onComplete);
    }

    public void LoadSpriteFromSpriteSheet(string bundleName, string spriteSheetName, string spriteName, Action<Sprite> onComplete)
    {
        StartCoroutine(
                LoadAllObjectsCoroutine(bundleName, spriteSheetName, ".png", (sprites) =>
                {
                    // The first sub-asset whose name exactly equals spriteName wins; if there is
                    // no match, the miss is only logged and onComplete is not called.
                    for(int i = 0; i < sprites.Length; i ++)
                    {
                        if (sprites[i].name.Equals(spriteName))
                        {
                            if (onComplete != null)
                            {
                                // If the matching sub-asset is not a Sprite, the as-cast passes
                                // null.
                                onComplete(sprites[i] as Sprite);
                            }
                            return;
                        }
                    }
                    Debug.Log("[AssetBundleManager] sprite not founded: " + spriteName);
                })
            );
    }

    private IEnumerator Initialize(Action onComplete)
    {
        // Don't destroy this gameObject as we depend on it to run the loading script.
        DontDestroyOnLoad(gameObject);

		AssetBundleManager.logMode = AssetBundleManager.LogMode.JustErrors;

		// Where we get all the update information from.
		// They can be from a web based server or a local drive None url's are considered local drive loads
		AssetBundleManager.SetSourceAssetBundleURL(Application.streamingAssetsPath + "/");

		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundleManager.Initialize();
		// A null request means there is nothing to wait on before the variants are applied.
		if (request != null)
			yield return StartCoroutine(request);

		AssetBundleManager.ActiveVariants = currentVariants;

        yield return new WaitForSeconds(1);

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Follows the same flow as LoadObjectCoroutine, but it requests UnityEngine.Object and hands
    /// back Request.allAssets, so the sprites of a sliced texture come along with it.
    /// </summary>
    private IEnumerator LoadAllObjectsCoroutine(string bundleName, string assetName, string postfix, Action<UnityEngine.Object[]> onComplete)
    {
        AssetBundleLoadAssetOperation bundleRequest = null;

        // If the bundle fails to load, no map entry is created, so the check below fails and the
        // else branch logs the problem.
        yield return StartCoroutine(LoadBundleAndCacheNames(bundleName, assetName));
        if (cachedBundlesMap.ContainsKey(bundleName) && cachedBundlesMap[bundleName].ContainsKey(assetName + postfix))
        {
            string fullAssetName = cachedBundlesMap[bundleName][assetName + postfix];
            bundleRequest = AssetBundleManager.LoadAssetAsync(bundleName, fullAssetName, typeof(UnityEngine.Object));
            yield return StartCoroutine(bundleRequest);
        }
        else
        {
            Debug.Log("[AssetBundleManager] Asset not exist in bundle: " + assetName);
        }

        // Get the asset.
        if (bundleRequest != null)
        {
            var bundleRequestFull = bundleRequest as AssetBundleLoadAssetOperationFull;
            {
                if (onComplete != null)
                    onComplete(bundleRequestFull.Request.allAssets);
            }
        }
        else
        {
            Debug.Log("[AssetBundleManager] Bundle not loaded");
        }
    }

    private IEnumerator LoadObjectCoroutine<T>(string bundleName, string assetName, string postfix, Action<T> onComplete) where T : UnityEngine.Object
    {
        AssetBundleLoadAssetOperation bundleRequest = null;

        yield return StartCoroutine(LoadBundleAndCacheNames(bundleName, assetName));
        // Example: the path "assets/content/car_normal_texture.png" is cached under
        // "car_normal_texture.png", so the arguments ("content", "car_normal_texture", ".png")
        // resolve to that full path.
        if (cachedBundlesMap.ContainsKey(bundleName) && cachedBundlesMap[bundleName].ContainsKey(assetName + postfix))
        {
            string fullAssetName = cachedBundlesMap[bundleName][assetName + postfix];
            // typeof(T) is the type requested from the bundle for that path.
            bundleRequest = AssetBundleManager.LoadAssetAsync(bundleName, fullAssetName, typeof(T));
            yield return StartCoroutine(bundleRequest);
        }
        else
        {
            Debug.Log("[AssetBundleManager] Asset not exist in bundle: " + assetName);
        }

        // Get the asset.
        if (bundleRequest != null)
        {
            T targetAsset = bundleRequest.GetAsset<T>();
            // A null asset is logged and the callback is skipped.
            if (targetAsset != null)
            {
                if (onComplete != null)
                    onComplete(targetAsset);
            }
            else
            {
                Debug.Log("[AssetBundleManager] Asset not loaded: " + assetName);
            }
        }
        else
        {
            Debug.Log("[AssetBundleManager] Bundle not loaded");
        }
    }

    /// <summary>
    /// The GameObject request exists only to get the bundle loaded; its asset is never read. The
    /// name map is built once for each bundleName.
    /// </summary>
    private IEnumerator LoadBundleAndCacheNames(string bundleName, string assetName)
    {
        if (!cachedBundlesMap.ContainsKey(bundleName))
        {
            var defaultBundleRequest = AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(GameObject));
            yield return StartCoroutine(defaultBundleRequest);

            string error = string.Empty;
            // The lookup uses the variant-remapped name, while the cache below is keyed by the
            // plain bundleName.
            LoadedAssetBundle loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleManager.RemapVariantName(bundleName), out error);
            if (!string.IsNullOrEmpty(error))
            {
                Debug.Log("[AssetBundleManager] Loading Bundle Error: " + error);
            }
            // Nothing is cached on failure, so the next request for this bundle tries again.
            if (loadedAssetBundle == null)
                yield break;

            Dictionary<string, string> assetPaths = new Dictionary<string, string>();
            foreach (var aname in loadedAssetBundle.m_AssetBundle.GetAllAssetNames())
            {
                var assetNameParts = aname.Split('/');
                var trimedAssetName = assetNameParts[assetNameParts.Length - 1];
                // When two paths share a file name, the first one listed wins and the other cannot
                // be reached by name.
                if (!assetPaths.ContainsKey(trimedAssetName))
                {
                    assetPaths.Add(trimedAssetName, aname);
                }
            }
            cachedBundlesMap[bundleName] = assetPaths;
        }
        else
        {
            // Even a cached bundle costs one frame, so callers always resume at least a frame
            // later.
            yield return null;
        }
    }

    private IEnumerator LoadSceneAsyncCoroutine(string bundleName, string sceneName, Action onComplete, bool isAdditive = false)
    {
        AssetBundleLoadOperation bundleRequest = AssetBundleManager.LoadLevelAsync(bundleName, sceneName, isAdditive);
        // No operation means an early exit without calling onComplete and without a log.
        if (bundleRequest == null)
            yield break;

        yield return StartCoroutine(bundleRequest);

        if (onComplete != null)
            onComplete();
    }
}
