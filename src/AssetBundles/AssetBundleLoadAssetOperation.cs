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
