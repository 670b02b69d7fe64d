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
