// Stands in for the Unity engine's UnityEngine.AssetBundle and AssetBundleRequest. A bundle is a folder
// (StreamingAssets/<bundle>/): a TextAsset is read from the file whose name (without extension) is asked
// for, searched in subfolders; a GameObject is a synthesized prefab (see Prefabs); sprites, textures,
// audio clips, materials and other assets are blank placeholders named after the asset. Each asset is made
// once per bundle and name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        private static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        private static readonly string[] s_audioExtensions = { ".ogg", ".wav", ".mp3" };

        private readonly string m_folder;
        private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();
        private string[] m_files;

        private AssetBundle(string folder)
        {
            m_folder = folder;
            name = Path.GetFileName(folder.TrimEnd('/', '\\'));
        }

        // The bundle over that folder (the same one while it stays loaded); null if there is no such folder.
        internal static AssetBundle Open(string folder)
        {
            string full = Path.GetFullPath(folder);
            if (!Directory.Exists(full))
            {
                return null;
            }
            AssetBundle bundle;
            if (!s_loaded.TryGetValue(full, out bundle))
            {
                bundle = new AssetBundle(full);
                s_loaded[full] = bundle;
            }
            return bundle;
        }

        internal static void UnloadAll()
        {
            s_loaded.Clear();
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            Object[] assets = Load(name, type);
            return assets.Length > 0 ? assets[0] : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(Load(name, type));
        }

        // The files of the bundle, as paths relative to its folder, lower case, with '/'.
        public string[] GetAllAssetNames()
        {
            return Array.ConvertAll(Files(), f => Path.GetRelativePath(m_folder, f).Replace('\\', '/').ToLowerInvariant());
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(m_folder);
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_assets.Values)
                {
                    DestroyImmediate(asset);
                }
            }
            m_assets.Clear();
        }

        // The asset of that name as the type asked for (with its sub-assets when the type is Object).
        private Object[] Load(string assetName, Type type)
        {
            string file = FindFile(assetName);
            string baseName = Path.GetFileNameWithoutExtension(Path.GetFileName(assetName));
            if (file != null)
            {
                baseName = Path.GetFileNameWithoutExtension(file);
            }
            if (type == typeof(Object))
            {
                return file == null ? new Object[0] : LoadFileAsItIs(file, baseName);
            }
            if (type == typeof(TextAsset))
            {
                return file == null ? new Object[0] : new[] { Cached(typeof(TextAsset), baseName, file) };
            }
            if (type == typeof(GameObject) || (!type.IsAbstract && typeof(Object).IsAssignableFrom(type)
                && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null))
            {
                return new[] { Cached(type, baseName, file) };
            }
            return new Object[0];
        }

        private Object[] LoadFileAsItIs(string file, string baseName)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(s_imageExtensions, extension) >= 0)
            {
                return new[] { Cached(typeof(Texture2D), baseName, file), Cached(typeof(Sprite), baseName, file) };
            }
            if (Array.IndexOf(s_audioExtensions, extension) >= 0)
            {
                return new[] { Cached(typeof(AudioClip), baseName, file) };
            }
            if (extension == ".prefab")
            {
                return new[] { Cached(typeof(GameObject), baseName, file) };
            }
            if (extension == ".mat")
            {
                return new[] { Cached(typeof(Material), baseName, file) };
            }
            return new[] { Cached(typeof(TextAsset), baseName, file) };
        }

        private Object Cached(Type type, string baseName, string file)
        {
            string key = type.FullName + ":" + baseName.ToLowerInvariant();
            Object asset;
            if (m_assets.TryGetValue(key, out asset) && !IsNull(asset))
            {
                return asset;
            }
            if (type == typeof(GameObject))
            {
                asset = Prefabs.Synthesize(baseName, true);
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            asset.name = baseName;
            m_assets[key] = asset;
            return asset;
        }

        // The file named so (with or without its extension, any folder of the bundle); null if none.
        private string FindFile(string assetName)
        {
            string wanted = Path.GetFileName(assetName.Replace('\\', '/'));
            string byBaseName = null;
            foreach (string file in Files())
            {
                string fileName = Path.GetFileName(file);
                if (string.Equals(fileName, wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
                if (byBaseName == null && string.Equals(Path.GetFileNameWithoutExtension(fileName), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    byBaseName = file;
                }
            }
            return byBaseName;
        }

        private string[] Files()
        {
            if (m_files == null)
            {
                string[] files = Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                m_files = Array.FindAll(files, f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase));
            }
            return m_files;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] m_assets;

        internal AssetBundleRequest(Object[] assets)
        {
            m_assets = assets;
            Finish();
        }

        public Object asset
        {
            get { return m_assets.Length > 0 ? m_assets[0] : null; }
        }

        public Object[] allAssets
        {
            get { return m_assets; }
        }
    }
}
