// Stands in for the AssetBundle Manager sample's AssetBundles.AssetBundleManager: loads bundles from a
// source URL (WWW.LoadFromCacheOrDownload(url + bundle name)), keeps them with a reference count, and runs
// the asset and scene load operations of the game's coroutines from its Update (it lives on a
// DontDestroyOnLoad "AssetBundleManager" object made on first use).
// The bundles here are the folders of StreamingAssets and there is no manifest bundle: which bundles
// exist, and their variants ("graphics.hd" is bundle "graphics", variant "hd"), come from the folders
// under a local source URL, and bundles have no dependencies. Initialize therefore loads a manifest only
// when a bundle folder of that name exists, and otherwise returns null (nothing to wait for).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        public enum LogMode
        {
            All,
            JustErrors
        }

        public enum LogType
        {
            Info,
            Warning,
            Error
        }

        private const string PLATFORM_NAME = "Android";
        private const string MANIFEST_ASSET_NAME = "AssetBundleManifest";
        private const string FILE_SCHEME = "file://";

        private static LogMode s_logMode = LogMode.All;
        private static string s_baseDownloadingURL = string.Empty;
        private static string[] s_activeVariants = new string[0];
        private static AssetBundleManifest s_manifest;
        private static AssetBundleManager s_instance;

        private static readonly Dictionary<string, LoadedAssetBundle> s_loaded = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, WWW> s_downloading = new Dictionary<string, WWW>();
        private static readonly Dictionary<string, string> s_errors = new Dictionary<string, string>();
        private static readonly List<AssetBundleLoadOperation> s_inProgress = new List<AssetBundleLoadOperation>();

        public static LogMode logMode
        {
            get { return s_logMode; }
            set { s_logMode = value; }
        }

        /// <summary>Where bundles are loaded from: the bundle name is appended to it.</summary>
        public static string BaseDownloadingURL
        {
            get { return s_baseDownloadingURL; }
            set { s_baseDownloadingURL = value ?? string.Empty; }
        }

        /// <summary>Variants preferred by RemapVariantName, best first.</summary>
        public static string[] ActiveVariants
        {
            get { return s_activeVariants; }
            set { s_activeVariants = value ?? new string[0]; }
        }

        public static AssetBundleManifest AssetBundleManifestObject
        {
            get { return s_manifest; }
            set { s_manifest = value; }
        }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath;
        }

        /// <summary>The loaded bundle, or null while it loads or when it failed (error says why).</summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (s_errors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            LoadedAssetBundle bundle;
            s_loaded.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            return Initialize(PLATFORM_NAME);
        }

        public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName)
        {
            EnsureInstance();
            if (!ListBundles().Contains(manifestAssetBundleName))
            {
                Log(LogType.Info, "No manifest bundle '" + manifestAssetBundleName + "' at " + s_baseDownloadingURL + ": the bundle folders are used as they are");
                return null;
            }
            LoadAssetBundle(manifestAssetBundleName);
            var operation = new AssetBundleLoadManifestOperation(manifestAssetBundleName, MANIFEST_ASSET_NAME, typeof(AssetBundleManifest));
            s_inProgress.Add(operation);
            return operation;
        }

        /// <summary>
        /// The bundle to load for assetBundleName: "name.variant" when name has variants (the first of
        /// ActiveVariants that exists, else the first variant there is), else the name itself.
        /// </summary>
        public static string RemapVariantName(string assetBundleName)
        {
            var variants = new List<string>();
            string prefix = assetBundleName + ".";
            foreach (string bundle in ListBundles())
            {
                if (bundle.StartsWith(prefix, StringComparison.Ordinal) && bundle.IndexOf('.', prefix.Length) < 0)
                {
                    variants.Add(bundle.Substring(prefix.Length));
                }
            }
            if (variants.Count == 0)
            {
                return assetBundleName;
            }
            foreach (string active in s_activeVariants)
            {
                if (variants.Contains(active))
                {
                    return prefix + active;
                }
            }
            variants.Sort(StringComparer.Ordinal);
            Log(LogType.Warning, "No active variant for bundle '" + assetBundleName + "'; using '" + variants[0] + "'");
            return prefix + variants[0];
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            Log(LogType.Info, "Loading " + assetName + " from bundle " + assetBundleName);
            return StartOperation(assetBundleName, bundleName => new AssetBundleLoadAssetOperationFull(bundleName, assetName, type));
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            Log(LogType.Info, "Loading scene " + levelName + " from bundle " + assetBundleName);
            return StartOperation(assetBundleName, bundleName => new AssetBundleLoadLevelOperation(bundleName, levelName, isAdditive));
        }

        /// <summary>Drops one reference to the bundle; the last one unloads it.</summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (!s_loaded.TryGetValue(assetBundleName, out bundle))
            {
                return;
            }
            if (--bundle.m_ReferencedCount == 0)
            {
                bundle.m_AssetBundle.Unload(false);
                s_loaded.Remove(assetBundleName);
                Log(LogType.Info, "Bundle " + assetBundleName + " unloaded");
            }
        }

        private void Awake()
        {
            s_instance = this;
        }

        private void Update()
        {
            var finished = new List<string>();
            foreach (KeyValuePair<string, WWW> download in s_downloading)
            {
                WWW www = download.Value;
                if (!www.isDone)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    s_errors[download.Key] = "Failed downloading bundle " + download.Key + " from " + www.url + ": " + www.error;
                }
                else if (www.assetBundle == null)
                {
                    s_errors[download.Key] = download.Key + " is not a valid asset bundle.";
                }
                else
                {
                    s_loaded[download.Key] = new LoadedAssetBundle(www.assetBundle);
                    Log(LogType.Info, "Bundle " + download.Key + " loaded");
                }
                finished.Add(download.Key);
            }
            foreach (string name in finished)
            {
                s_downloading[name].Dispose();
                s_downloading.Remove(name);
            }

            for (int i = 0; i < s_inProgress.Count;)
            {
                if (!s_inProgress[i].Update())
                {
                    s_inProgress.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        // Loads the bundle's variant to use and runs the operation made for it from Update until done.
        private static T StartOperation<T>(string assetBundleName, Func<string, T> createOperation) where T : AssetBundleLoadOperation
        {
            EnsureInstance();
            string bundleName = RemapVariantName(assetBundleName);
            LoadAssetBundle(bundleName);
            T operation = createOperation(bundleName);
            s_inProgress.Add(operation);
            return operation;
        }

        /// <summary>
        /// One Update of an operation that waits for its bundle and then makes its request on it: true
        /// while the bundle is still loading; a bundle that failed is logged once and ends the waiting.
        /// </summary>
        internal static bool UpdateBundleOperation<TRequest>(string assetBundleName, ref TRequest request, ref string error,
            Func<LoadedAssetBundle, TRequest> makeRequest) where TRequest : AsyncOperation
        {
            if (request != null)
            {
                return false;
            }
            LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (bundle != null)
            {
                request = makeRequest(bundle);
                return false;
            }
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError(error);
                return false;
            }
            return true;
        }

        /// <summary>Such an operation is done with its request, or at once when its bundle failed to load.</summary>
        internal static bool IsBundleOperationDone(AsyncOperation request, string error)
        {
            if (request == null)
            {
                return !string.IsNullOrEmpty(error);
            }
            return request.isDone;
        }

        private static void EnsureInstance()
        {
            if (s_instance == null)
            {
                var go = new GameObject("AssetBundleManager");
                go.AddComponent<AssetBundleManager>();
                DontDestroyOnLoad(go);
            }
        }

        // Starts loading the bundle, or takes one more reference to it when it is loaded or loading.
        private static void LoadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (s_loaded.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return;
            }
            if (s_downloading.ContainsKey(assetBundleName))
            {
                return;
            }
            s_errors.Remove(assetBundleName);
            string url = s_baseDownloadingURL + assetBundleName;
            s_downloading.Add(assetBundleName, WWW.LoadFromCacheOrDownload(url, 0));
        }

        // The bundle folders under a local source URL (none for a remote one).
        private static List<string> ListBundles()
        {
            var bundles = new List<string>();
            string path = s_baseDownloadingURL;
            if (path.StartsWith(FILE_SCHEME, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(FILE_SCHEME.Length);
            }
            if (path.Length > 0 && Directory.Exists(path))
            {
                foreach (string directory in Directory.GetDirectories(path))
                {
                    bundles.Add(Path.GetFileName(directory));
                }
            }
            return bundles;
        }

        private static void Log(LogType type, string text)
        {
            if (type == LogType.Error)
            {
                Debug.LogError("[AssetBundleManager] " + text);
            }
            else if (s_logMode == LogMode.All)
            {
                if (type == LogType.Warning)
                {
                    Debug.LogWarning("[AssetBundleManager] " + text);
                }
                else
                {
                    Debug.Log("[AssetBundleManager] " + text);
                }
            }
        }
    }
}
