/*
 * Finds config text by name and caches it at two levels: the text itself per file name, and a
 * ConfigHandler per file name whose Container callers share. Load walks the registered search
 * paths, trying Unity assets through ResourcesManager and plain .xml files on disk, and returns
 * the first content found. GetConfigData builds on GetFileText, which builds on Load. The
 * singleton is created on first access, and LeakWatcher is told about its construction and
 * finalization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Sellevo.Core;
using Logger = Sellevo.Core.Logger;

public class ConfigsCache
{
    static ConfigsCache s_instance;

    /// <summary>
    /// Keyed by file name. It holds the text after optional decryption, including whatever came
    /// back when nothing was found.
    /// </summary>
    readonly Dictionary<string, string> m_fileCache = new Dictionary<string, string>();
    private readonly Dictionary<string, Config.ConfigHandler> m_configCache = new Dictionary<string, Config.ConfigHandler>();
    /// <summary>
    /// Maps each path to its kind. Dictionary keys keep each path unique, so AddSearchPath throws
    /// on a repeat.
    /// </summary>
    private readonly Dictionary<string, SearchPathType> m_searchPaths = new Dictionary<string, SearchPathType>();

    private ConfigsCache()
    {
        LeakWatcher.Instance.Ctor(this);
    }

    public static ConfigsCache Instance
    {
        get { return s_instance ?? (s_instance = new ConfigsCache()); }
    }

    ~ConfigsCache()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    void InitSearchPaths()
    {
        // The key is already an absolute path, and Path.Combine returns a rooted second argument
        // unchanged, so Load reads from <persistentDataPath>/Updates/<name>.xml.
        AddSearchPath(Path.Combine(Application.persistentDataPath, "Updates"), SearchPathType.RegularFolder);
        AddSearchPath("Common/Levels", SearchPathType.UnityAssets);
        AddSearchPath("Common/Configs", SearchPathType.UnityAssets);
        AddSearchPath("Common/Configs/Map", SearchPathType.UnityAssets);
        AddSearchPath("Common/Localizations", SearchPathType.UnityAssets);
    }

    private string Load(string name)
    {
        string path;
        return Load(name, out path);
    }
    
    public string Load(string name, out string path)
    {
        // Defaults are added only when no path is registered yet, so calling AddSearchPath before
        // the first Load means the defaults are never added.
        if(m_searchPaths.Count==0)
            InitSearchPaths();
        
        string content = null;
        string targetPath = null;

        try
        {
            // Paths are tried in the dictionary's enumeration order, and the loop stops at the
            // first one that yields content.
            foreach (var searchPath in m_searchPaths)
            {
                switch (searchPath.Value)
                {
                    case SearchPathType.UnityAssets:
                        // Asset lookups use the name with no extension and forward slashes, e.g.
                        // Common/Configs/MainConfig.
                        targetPath = Path.Combine(searchPath.Key, name).Replace("\\", "/");
                        var text = ResourcesManager.Instance.Load<TextAsset>(targetPath, "common", true);
                        if (text != null)
                        {
                            content = CipherUtility.GetString(text.bytes);
                        }
                        break;
                    case SearchPathType.RegularFolder:
                        targetPath = Path.Combine(Path.Combine(Application.persistentDataPath, searchPath.Key), name + ".xml").Replace("\\", "/");
                        if (File.Exists(targetPath))
                        {
                            content = File.ReadAllText(targetPath);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (content != null) break;
            }
        }
        catch (Exception e)
        {
            // Any failure, from ResourcesManager or from file IO, is logged and ends the search;
            // content then stays null.
            Logger.LogError(e.Message);
        }

        // Holds the last location tried, so on a miss it names the final search path rather than a
        // found file.
        path = targetPath;
        return content; //can be null
    }
    
    /// <summary>
    /// Search paths are kept; only the text and config caches are emptied, so the next requests
    /// reload from storage.
    /// </summary>
    public void Clear()
    {
        m_fileCache.Clear();
        m_configCache.Clear();
    }
    
    public string GetFileText(string fileName, bool isDecrypt = true)
    {
        string result;
        
        if (!m_fileCache.TryGetValue(fileName, out result))
        {
            // The result is cached whatever it is, so a missing file is not looked up again until
            // Clear.
            result = Load(fileName);
            if (isDecrypt)
                result = CipherUtility.Decrypt(result);

            m_fileCache.Add(fileName, result);
        }

        return result;
    }

    public Config.Container GetConfigData(string fileName)
    {
        Config.ConfigHandler result;
        
        if (!m_configCache.TryGetValue(fileName, out result))
        {
            // A plain-text handler with no autosave, because decryption already happened in
            // GetFileText. Its FilePath stays empty, so the container cannot be saved through it.
            result = new Config.ConfigHandler(false, false);
            // A failed parse is not reported here; the handler then holds an empty container,
            // which is cached and returned.
            result.LoadFromString(GetFileText(fileName));
            m_configCache.Add(fileName, result);
        }

        return result.Data;
    }

    public void AddSearchPath(string path, SearchPathType type)
    {
        m_searchPaths.Add(path, type);
    }
}
