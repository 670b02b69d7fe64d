// Stands in for the AssetBundle Manager sample's AssetBundles.AssetBundleLoadLevelOperation: loading a
// scene kept in a bundle. Once the bundle is loaded it starts Application.LoadLevelAsync (or
// LoadLevelAdditiveAsync) and is done with it, or at once when the bundle failed to load.
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected string m_DownloadingError;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        // Returns true while the bundle is still loading (a failed bundle is logged once).
        public override bool Update()
        {
            return AssetBundleManager.UpdateBundleOperation(m_AssetBundleName, ref m_Request, ref m_DownloadingError,
                bundle => m_IsAdditive ? Application.LoadLevelAdditiveAsync(m_LevelName) : Application.LoadLevelAsync(m_LevelName));
        }

        public override bool IsDone()
        {
            return AssetBundleManager.IsBundleOperationDone(m_Request, m_DownloadingError);
        }
    }
}
