/*
 * Implements IFileSystemProvider on top of ObscuredPrefs. A "file path" is simply a prefs key, and
 * a file's content is the string stored under it. Writes and removals call ObscuredPrefs.Save
 * right away.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Sellevo.Core;

public class PlayerPrefsFileSystem : IFileSystemProvider
{
    static PlayerPrefsFileSystem s_instance;
    
    private PlayerPrefsFileSystem()
    {
        LeakWatcher.Instance.Ctor(this);
    }

    ~PlayerPrefsFileSystem()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public static PlayerPrefsFileSystem Instance
    {
        get { return s_instance ?? (s_instance = new PlayerPrefsFileSystem()); }
    }
    
    public bool IsFileExists(string fullPath)
    {
        return ObscuredPrefs.HasKey(fullPath);
    }

    public bool RemoveFile(string fullPath)
    {
        bool result = false;
        if (IsFileExists(fullPath))
        {
            ObscuredPrefs.DeleteKey(fullPath);
            ObscuredPrefs.Save();
            result = true;
        }

        return result;
    }

    public bool SaveToFile(string fullPath, string content)
    {
        ObscuredPrefs.SetString(fullPath, content);
        ObscuredPrefs.Save();
        // Always returns true; failures inside ObscuredPrefs are not turned into false here.
        return true;
    }
    
    public string LoadFromFile(string fullPath)
    {
        // Returns null for a missing key, which ConfigHandler.LoadFromFile treats the same as
        // empty.
        string result = null;
        if (IsFileExists(fullPath))
        {
            result = ObscuredPrefs.GetString(fullPath);
        }
        
        return result;
    }
    
    public void DeleteAll()
    {
        // Clears every ObscuredPrefs key, not only the ones written through this class.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
    }
}
