// Stands in for the AssetBundle Manager sample's AssetBundles.AssetBundleLoadAssetOperationFull: loading
// one asset from a bundle. It waits (through AssetBundleManager's Update) until its bundle is loaded, then
// asks the bundle for the asset (AssetBundle.LoadAssetAsync) and is done when that request is, or at once
// when the bundle failed to load (GetAsset then gives null).
using System;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AssetBundleRequest m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        /// <summary>The bundle's asset request, once the bundle is loaded (null before).</summary>
        public AssetBundleRequest Request
        {
            get { return m_Request; }
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }
            return null;
        }

        // Returns true while the bundle is still loading (a failed bundle is logged once).
        public override bool Update()
        {
            return AssetBundleManager.UpdateBundleOperation(m_AssetBundleName, ref m_Request, ref m_DownloadingError,
                bundle => bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type));
        }

        public override bool IsDone()
        {
            return AssetBundleManager.IsBundleOperationDone(m_Request, m_DownloadingError);
        }
    }
}
