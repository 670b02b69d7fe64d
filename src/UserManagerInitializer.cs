using System;
using Config;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Owns the player's progress file (Config.UserManager, "progress.xml"): loads it and keeps the
/// keys no other code writes (Version, InstallId, GameVersion, FirstRun, UserGroup), loads the
/// level progress from it, and replaces or resets it.
/// </summary>
public static class UserManagerInitializer
{
    /// <summary>
    /// Players are split into this many analytics groups ("UserGroup" 0 or 1).
    /// </summary>
    public const int USER_GROUPS_COUNT = 2;

    /// <summary>
    /// Loads the progress and the level progress. Level rewards need the bundles, so they are read
    /// separately (LoadLevels(true)) once the bundles are loaded.
    /// </summary>
    public static void Initialize()
    {
        LoadProgress();
        LoadLevels(false);
    }

    /// <summary>
    /// Loads "progress.xml" (creating it on the first run), migrates it to Versions.USER_PROGRESS
    /// and writes the install keys.
    /// </summary>
    public static void LoadProgress()
    {
        UserManager.SetDefaultFilePathAndLoad();
        Container data = UserManager.Instance;

        bool firstRun = !data.IsValueExists(UMFields.INSTALL_ID);
        int version = data.GetValue(UMFields.VERSION, firstRun ? Versions.USER_PROGRESS : 0);
        if (version < Versions.USER_PROGRESS)
        {
            Migrate(data, version, Versions.USER_PROGRESS);
        }

        if (firstRun)
        {
            data.SetValue(UMFields.INSTALL_ID, NewInstallId());
            data.SetValue(UMFields.USER_GROUP, RandomUtils.IntRange(0, USER_GROUPS_COUNT));
        }

        data.SetValue(UMFields.VERSION, Versions.USER_PROGRESS);
        data.SetValue(UMFields.FIRST_RUN, firstRun);
        data.SetValue(UMFields.GAME_VERSION, Versions.GAME);

        Logger.LogFormat("UserManagerInitializer: progress loaded (first run: {0}, install id: {1})",
            firstRun, data.GetValue(UMFields.INSTALL_ID, string.Empty));
    }

    /// <summary>
    /// (Re)builds LevelsController over the progress; with rewards, every level file is read.
    /// </summary>
    public static void LoadLevels(bool withRewards)
    {
        LevelsController.Destroy();
        LevelsController.Instance.Load(new LevelsControllerConfig
        {
            Container = UserManager.Instance,
            AllowInit = true
        });

        if (withRewards)
        {
            LevelsController.Instance.InitRewardsDictionary();
        }
    }

    /// <summary>
    /// Brings progress data written by an older client up to toVersion. Every key kept its meaning
    /// up to version 4, so only the version mark changes.
    /// </summary>
    public static void Migrate(Container data, int fromVersion, int toVersion)
    {
        if (fromVersion >= toVersion)
        {
            return;
        }

        Logger.LogFormat("UserManagerInitializer: migrate progress from version {0} to {1}", fromVersion, toVersion);
        data.SetValue(UMFields.VERSION, toVersion);
    }

    /// <summary>
    /// Makes the given progress text (e.g. a cloud save) the current progress and reloads
    /// everything read from it. With migrate, older data is brought up to date first; with
    /// keepInstallId, this device's install id is kept. Returns false if the text is not progress.
    /// </summary>
    public static bool ReplaceCurrentProgressFile(string configText, bool migrate, bool keepInstallId)
    {
        if (string.IsNullOrEmpty(configText))
        {
            Logger.LogError("UserManagerInitializer: ReplaceCurrentProgressFile: empty progress");
            return false;
        }

        var handler = new ConfigHandler(false);
        if (!handler.LoadFromString(configText))
        {
            Logger.LogError("UserManagerInitializer: ReplaceCurrentProgressFile: progress can't be parsed");
            return false;
        }

        Container data = handler.Data;
        if (migrate)
        {
            Migrate(data, data.GetValue(UMFields.VERSION, 0), Versions.USER_PROGRESS);
        }

        if (keepInstallId)
        {
            data.SetValue(UMFields.INSTALL_ID, UserManager.Instance.GetValue(UMFields.INSTALL_ID, NewInstallId()));
        }

        if (!PlayerPrefsFileSystem.Instance.SaveToFile(UserManager.DEFAULT_FILE_PATH, handler.ToString()))
        {
            return false;
        }

        ReloadCaches();
        LoadProgress();
        LoadLevels(true);
        return true;
    }

    public static void ReplaceInstallIdWithNewOne()
    {
        string installId = NewInstallId();
        UserManager.Instance.SetValue(UMFields.INSTALL_ID, installId);
        Logger.Log("UserManagerInitializer: new install id: " + installId);
    }

    /// <summary>
    /// Deletes all saved data, starts fresh progress and goes back to the title screen.
    /// </summary>
    public static void ResetAll()
    {
        Logger.Log("UserManagerInitializer: ResetAll");
        PlayerPrefsFileSystem.Instance.DeleteAll();
        ReloadCaches();
        LoadProgress();
        LoadLevels(true);
        ScenesManager.Instance.LoadScene(Scenes.Main);
    }

    /// <summary>
    /// Drops everything read from the old progress.
    /// </summary>
    private static void ReloadCaches()
    {
        UserManager.Destroy();
        GameData.Destroy();
        MapManager.Destroy();
        FsmController.Instance.Destroy();
        LevelsController.Destroy();
    }

    private static string NewInstallId()
    {
        return Guid.NewGuid().ToString("N");
    }
}
