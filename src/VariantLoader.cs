using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Extensions;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class VariantLoader : MonoBehaviour
{
    /// quality packs
    private enum QualityPack
    {
        fhd,
        hd
    }

    /// bundle version
    private const int BUNDLE_VERSION = 41;

    /// storage pack name
    private const string PACK_DIR = "Assets/AssetPacks/";

    private AssetBundle m_resBundle;
    private Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();

    public static VariantLoader Instance { get; private set; }

    [SerializeField] private QualityPack m_qualityPack = QualityPack.hd;

    [SerializeField] private string m_nextSceneName = "Main";

    private void Awake()
    {
        m_qualityPack = GetQualityPack();
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    private IEnumerator Start()
    {
        Logger.Log("Load bundles...");
        var basePath = GetStreamingAssetsPath();

        if (ObscuredPrefs.GetInt(PACK_DIR, 0) != BUNDLE_VERSION)
        {
            Caching.CleanCache();
            ObscuredPrefs.SetInt(PACK_DIR, BUNDLE_VERSION);
            ObscuredPrefs.Save();
        }

        var pack0 = WWW.LoadFromCacheOrDownload(basePath + "res", BUNDLE_VERSION);
        yield return pack0;
        m_bundles.Add("res", pack0.assetBundle);
        m_resBundle = pack0.assetBundle;

        var pack3 = WWW.LoadFromCacheOrDownload(basePath + "common", BUNDLE_VERSION);
        yield return pack3;
        m_bundles.Add("common",pack3.assetBundle);

        var pack1 = WWW.LoadFromCacheOrDownload(basePath + "graphics." + m_qualityPack, BUNDLE_VERSION);
        yield return pack1;
        m_bundles.Add("graphics", pack1.assetBundle);

        var pack2 = WWW.LoadFromCacheOrDownload(basePath + "scenes", BUNDLE_VERSION);
        yield return pack2;
        m_bundles.Add("scenes", pack2.assetBundle);

        Logger.Log("All bundles loaded!");
        StartCoroutine(ScenesManager.Instance.LoadFirstScene());
    }

    public AssetBundle GetBundle(string name)
    {
        try
        {
            return m_bundles[name];
        }
        catch (Exception)
        {
            Logger.LogErrorFormat("VariantLoader: Bundle with name {0} not found!", name);
            return null;
        }
    }

    public AssetBundle GetResBundle()
    {
        return m_resBundle;
    }

    public AssetBundle[] GetBundles()
    {
        return m_bundles.Values.ToArray();
    }

    public string GetPackDir()
    {
        return PACK_DIR + m_qualityPack + "/";
    }

    private QualityPack GetQualityPack()
    {
        var res = QualityPack.fhd;
        if (SystemInfo.systemMemorySize < 1200)
        {
            res = QualityPack.hd;
        }
        
		Debug.Log("[QualityPack]: selected pack: " + res);

        return res;
    }

    private string GetStreamingAssetsPath()
    {
        var path = string.Empty;
        #if UNITY_EDITOR
                path = Application.dataPath + "/../StreamingAssets/";
        #else
        path = "jar:file://" + Application.dataPath + "!/assets/Android/";
        #endif
        return path;
    }
}
