// Stands in for the Unity engine's UnityEngine.WWW. Local paths (with or without file://) are read at once;
// LoadFromCacheOrDownload gives the AssetBundle over the folder at that path. The headless engine has no
// network: http(s) requests end with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private readonly string m_url;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private AssetBundle m_assetBundle;
        private Texture2D m_texture;

        public WWW(string url)
        {
            m_url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                m_error = "Cannot connect to " + url + ": the headless engine has no network";
                return;
            }
            string path = LocalPath(url);
            if (File.Exists(path))
            {
                m_bytes = File.ReadAllBytes(path);
            }
            else if (Directory.Exists(path))
            {
                m_assetBundle = AssetBundle.Open(path);
            }
            else
            {
                m_error = "Couldn't open file " + path;
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The version is ignored and nothing is cached. In Unity it decides whether a cached
            // bundle is reused or downloaded again.
            WWW www = new WWW(url);
            if (www.m_error == null && www.m_assetBundle == null)
            {
                www.m_error = "'" + url + "' is not an asset bundle";
            }
            return www;
        }

        public string url
        {
            get { return m_url; }
        }

        public bool isDone
        {
            get { return true; }
        }

        public string error
        {
            get { return m_error; }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public Texture2D texture
        {
            get
            {
                // Made once and then reused. In Unity each read of texture allocates a new
                // Texture2D.
                if (m_texture == null)
                {
                    m_texture = new Texture2D(2, 2);
                    m_texture.LoadImage(m_bytes);
                }
                return m_texture;
            }
        }

        public AssetBundle assetBundle
        {
            get { return m_assetBundle; }
        }

        /// <summary>
        /// Does nothing here. Unity's Dispose aborts a running request and frees its resources.
        /// </summary>
        public void Dispose()
        {
        }

        private static string LocalPath(string url)
        {
            string path = url;
            if (path.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(4);
            }
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(7);
            }
            return path;
        }
    }
}
