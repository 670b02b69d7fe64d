using System;
using System.IO;
using Backend;
using Config;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Data updates and update requests. Updated data files land in persistentDataPath/Updates/
/// (ConfigsCache reads them before the bundled ones); files newer than those in use are applied
/// on the next plain map load by dropping every cache built from data. A soft or forced update
/// request is kept in progress ("PendingForced") until it is replaced.
/// </summary>
public class UpdatesManager
{
    public const string UPDATES_FOLDER = "Updates";

    private static UpdatesManager s_instance;

    private ClientUpdateState m_state = ClientUpdateState.Idle;
    private ClientSupportState m_clientSupportState = ClientSupportState.Unknown;
    private long m_appliedStamp;

    private UpdatesManager()
    {
        m_appliedStamp = GetUpdatesStamp();
    }

    public static UpdatesManager Instance
    {
        get { return s_instance ?? (s_instance = new UpdatesManager()); }
    }

    public ClientUpdateState State
    {
        get { return m_state; }
    }

    public ClientSupportState ClientSupportState
    {
        get { return m_clientSupportState; }
    }

    public static string UpdatesPath
    {
        get { return Path.Combine(Application.persistentDataPath, UPDATES_FOLDER); }
    }

    /// <summary>
    /// The update request the backend made last, or null.
    /// </summary>
    public ForcedUpdateDef PendingForcedUpdate
    {
        get
        {
            string text = UserManager.Instance.GetValue(UMFields.PENDING_FORCED_UPDATE, string.Empty);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                return (ForcedUpdateDef)text.DeserializeObject<ForcedUpdateDef>();
            }
            catch (Exception e)
            {
                Logger.LogError("UpdatesManager: broken pending update: " + e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// Stores the result of an update check and tells ForcedUpdatesWatcher about it.
    /// </summary>
    public void OnForcedUpdateChecked(ForcedUpdateDef def)
    {
        UserManager.Instance.SetValue(UMFields.PENDING_FORCED_UPDATE, def != null ? def.SerializeObject() : string.Empty);
        EventDispatcher.Instance.Raise(new ForcedUpdateCheckCompletedEvent
        {
            Action = def != null ? def.Action : ForcedUpdateAction.Nothing
        });
    }

    /// <summary>
    /// Applies data files that arrived in the Updates folder since the data now in use was read:
    /// with clearCaches every cache built from data is dropped, so it is read again.
    /// </summary>
    public void ApplyPendingUpdate(bool clearCaches)
    {
        long stamp = GetUpdatesStamp();
        if (stamp <= m_appliedStamp)
        {
            return;
        }

        Logger.Log("UpdatesManager: applying data update");
        m_state = ClientUpdateState.Applying;

        if (clearCaches)
        {
            ConfigsCache.Instance.Clear();
            GameData.Destroy();
            MapManager.Destroy();
            UserManagerInitializer.LoadLevels(true);
        }

        m_appliedStamp = stamp;
        m_state = ClientUpdateState.Idle;
    }

    /// <summary>
    /// Client support (corrections to a player's progress sent by support) needs the backend's
    /// support data; there is none for this client, so the check ends without a dialog.
    /// </summary>
    public void CheckClientSupportEndShowDialogIfDataExists(string userId, Action onFailOrNoData, Action<bool> onComplete)
    {
        Logger.Log("UpdatesManager: client support check for user " + userId + ": no data");
        m_clientSupportState = ClientSupportState.NoData;
        if (onComplete != null)
        {
            onComplete(false);
        }
    }

    private static long GetUpdatesStamp()
    {
        string path = UpdatesPath;
        if (!Directory.Exists(path))
        {
            return 0;
        }

        long stamp = 0;
        foreach (string file in Directory.GetFiles(path, "*.xml"))
        {
            stamp = Math.Max(stamp, File.GetLastWriteTimeUtc(file).Ticks);
        }
        return stamp;
    }
}
