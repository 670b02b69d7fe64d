/*
 * A concrete singleton whose Manager is the NSAssetBundleManager registered at startup.
 */
using UnityEngine;

public class NSAssetBundleService : IWService<NSAssetBundleService, NSAssetBundleManager>
{

}
