// Unity's AssetBundle Manager sample (namespace AssetBundles), the part vendored with the game; moved here
// from src/AssetBundles beside the stand-in AssetBundleManager, which uses it.
using UnityEngine;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		/// <summary>
		/// Starts at one because creating the entry counts as the first reference.
		/// </summary>
		public int m_ReferencedCount = 1;
		
		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
		}
	}
}
