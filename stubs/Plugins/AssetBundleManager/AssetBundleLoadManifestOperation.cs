// Unity's AssetBundle Manager sample (namespace AssetBundles), the part vendored with the game; moved here
// from src/AssetBundles beside the stand-in AssetBundleManager, which uses it.
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
			: base (bundleName, assetName, type)
		{
		}

		public override bool Update ()
		{
			base.Update();

			// Keeps reporting more work until the request finishes, then stores the manifest on
			// the manager.
			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
				return false;
			}
			else
				return true;
		}
	}
}
