using System;
using System.Collections.Generic;
using System.IO;
using Backend;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using Sellevo.Core;
using Sellevo.Core.SimpleJSON;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Data updates and update requests. Updated data files land in persistentDataPath/Updates/
/// (ConfigsCache reads them before the bundled ones); files newer than those in use are applied
/// on the next plain map load by dropping every cache built from data. A soft or forced update
/// request is kept in progress ("PendingForced") until it is replaced. The update request and the
/// client support (corrections to a player's progress sent by support) come from the backend's record
/// of the player.
/// </summary>
public class UpdatesManager
{
    public const string UPDATES_FOLDER = "Updates";
    private const int TIMEOUT_SEC = 15;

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
    /// Asks the backend for the player's update request (a player who never reached the backend has
    /// none); the answer goes to OnForcedUpdateChecked.
    /// </summary>
    public void CheckForcedUpdate()
    {
        if (string.IsNullOrEmpty(Social.SocialController.Instance.SavedUser.BackendToken))
        {
            Logger.Log("UpdatesManager: no backend user, no update check");
            return;
        }

        NetworkUtils.Instance.PostToBackend("forced-update/check", new Dictionary<string, string>(), response =>
        {
            if (!response.IsOk)
            {
                Logger.LogWarning("UpdatesManager: update check failed: " + response.ErrorAsText);
                return;
            }
            JSONNode result = response.ResultAsJson;
            OnForcedUpdateChecked(new ForcedUpdateDef
            {
                Action = ((string)result["action"]).ParseEnum<ForcedUpdateAction>(),
                SoftMessage = result["softMessage"],
                ForcedMessage = result["forcedMessage"]
            });
        }, TIMEOUT_SEC);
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
    /// Asks the backend for the support entry stored for the user. With one, its start message is shown:
    /// OK applies its field changes to the progress, tells the backend and shows its end message; closing
    /// cancels. onComplete(true) ends the check; when it fails or finds no data, onFailOrNoData runs
    /// first, then onComplete(true), so that the caller's fallback runs once.
    /// </summary>
    public void CheckClientSupportEndShowDialogIfDataExists(string userId, Action onFailOrNoData, Action<bool> onComplete)
    {
        var fields = new Dictionary<string, string> { { "user_id", userId } };
        NetworkUtils.Instance.PostToBackend("client-support/get", fields, response =>
        {
            string status = response.IsOk ? (string)response.ResultAsJson["status"] : response.ErrorAsText;
            ClientSupportDef def = null;
            var changes = new List<ClientSupportFieldDescription>();
            try
            {
                if (status == "ok available")
                {
                    JSONNode result = response.ResultAsJson;
                    def = new ClientSupportDef { Id = result["id"], Data = result["data"], StartMessage = result["startMessage"], EndMessage = result["endMessage"] };
                    foreach (JSONNode field in JSON.Parse(def.Data).Children)
                    {
                        changes.Add(new ClientSupportFieldDescription(field["path"], field["value"], field["type"], field["action"]));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("UpdatesManager: broken client support data: " + e.Message);
                def = null;
            }

            Logger.Log("UpdatesManager: client support check for user " + userId + ": " + status);
            if (def == null)
            {
                m_clientSupportState = status == "ok empty" ? ClientSupportState.NoData : ClientSupportState.Error;
                onFailOrNoData();
                onComplete(true);
                return;
            }
            ShowClientSupport(def, changes, onComplete);
        }, TIMEOUT_SEC);
    }

    private void ShowClientSupport(ClientSupportDef def, List<ClientSupportFieldDescription> changes, Action<bool> onComplete)
    {
        var ok = new DialogButtonDef();
        m_clientSupportState = ClientSupportState.StartMessage;
        DialogMessageBox start = DialogMessageBox.CreateAndShow().SetMessage(def.StartMessage);
        // Closed any way but OK (its X, the back key), the message cancels the check.
        start.SetCallbackOnEvent(DialogState.EndHideAnimation, () =>
        {
            if (m_clientSupportState == ClientSupportState.StartMessage)
            {
                m_clientSupportState = ClientSupportState.Cancelled;
                onComplete(true);
            }
        });
        start.AddNewButton(ok, () =>
        {
            foreach (ClientSupportFieldDescription change in changes)
            {
                object value = ((IConfigValue)change.Value).ValueAsObject;
                CurrencyType currency;
                bool isCurrency = Enum.TryParse(change.Path, out currency);
                int before = isCurrency ? (int)UserManager.Instance.GetValue<ObscuredInt>(change.Path, 0) : 0;
                if (change.Action == ClientSupportFieldAction.Add)
                {
                    UserManager.Instance.ShiftValue(change.Path, (ObscuredInt)value);
                }
                else
                {
                    UserManager.Instance.SetValue(change.Path, value);
                }
                if (isCurrency)
                {
                    // The counters follow a currency's change as they follow CurrencyHelper's.
                    int total = UserManager.Instance.GetValue<ObscuredInt>(change.Path, 0);
                    EventDispatcher.Instance.Raise(new UpdateResourceValueEvent { Currency = currency, Total = total, Delta = total - before });
                }
            }
            NetworkUtils.Instance.PostToBackend("client-support/complete", new Dictionary<string, string> { { "id", def.Id } }, null, TIMEOUT_SEC);

            m_clientSupportState = ClientSupportState.EndMessage;
            DialogMessageBox end = DialogMessageBox.CreateAndShow().SetMessage(def.EndMessage);
            end.SetCallbackOnEvent(DialogState.EndHideAnimation, () =>
            {
                m_clientSupportState = ClientSupportState.Completed;
                onComplete(true);
            });
            end.AddNewButton(ok);
        }, false);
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
