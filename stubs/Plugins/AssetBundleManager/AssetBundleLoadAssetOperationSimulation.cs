// Unity's AssetBundle Manager sample (namespace AssetBundles), the part vendored with the game; moved here
// from src/AssetBundles beside the stand-in AssetBundleManager, which uses it.
using System;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Wraps an object that is already available, so the operation is complete on the first check.
	/// </summary>
	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		private UnityEngine.Object	m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			// Returns null when the held object is not a T.
			return m_SimulatedObject as T;
		}

		// Returns true if more Update calls are required.
		public override bool Update ()
		{
			// No further Update calls are ever needed.
			return false;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}
}
