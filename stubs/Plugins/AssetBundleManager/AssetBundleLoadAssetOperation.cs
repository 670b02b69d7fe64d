// Unity's AssetBundle Manager sample (namespace AssetBundles), the part vendored with the game; moved here
// from src/AssetBundles beside the stand-in AssetBundleManager, which uses it.
using System;

namespace AssetBundles
{
	/// <summary>
	/// Base for operations that produce one loaded asset, read through GetAsset.
	/// </summary>
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}
}
