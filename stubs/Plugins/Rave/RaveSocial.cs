// Stands in for the Rave social SDK's RaveSocial (the sign-in service inside the Big Fish SDK), with the
// Big Fish scene pack's log-in and account-info scenes. There is no Rave server: the install's session is kept
// in <persistentDataPath>/RaveSocial.current (the current user), and the service's accounts in a store of its
// own, outside any install: <$RAVE_ACCOUNTS_DIR, else <temp>/rave-accounts>/<player name>.account. Each file
// holds one RaveUser bridge string.
// - Initialize succeeds in a later frame: the current user is the saved one, else a new guest. The game
//   then calls the BFG Android plug-in's InitBfgActivity, which answers with
//   UnitySendMessage("[RaveController]", "OnBfgSdkInitialized"); that answer is sent from here, a frame
//   after the callback.
// - ShowLoginScene logs in as the local player (isGuest false, the machine's user name, a raveId kept
//   from one log-in to the next, on any install) and answers RaveResultSuccessful.
// - LogOut, and the account-info scene (whose only action here is "Log out"), leave a new guest.
// Every callback comes on the main thread in a later frame.
using System;
using System.IO;
using UnityEngine;

public static class RaveSocial
{
    private const string CURRENT_FILE = "RaveSocial.current";
    private const string ACCOUNTS_DIR_VARIABLE = "RAVE_ACCOUNTS_DIR";
    private const string NOT_INITIALIZED = "Rave is not initialized";
    private const string RAVE_CONTROLLER_OBJECT = "[RaveController]";
    private const string BFG_SDK_INITIALIZED_MESSAGE = "OnBfgSdkInitialized";

    private static bool s_isInitialized;

    public static bool IsInitialized
    {
        get { return s_isInitialized; }
    }

    public static void Initialize(RaveCompletionCallback callback)
    {
        Debug.Log("RaveSocial: Initialize");
        Host.RunOnMainThread(() =>
        {
            RaveUsersManager.ClearObservers();
            RaveUser user = Load(PathOf(CURRENT_FILE)) ?? NewGuest();
            Save(PathOf(CURRENT_FILE), user);
            RaveUsersManager.SetCurrent(user, false);
            s_isInitialized = true;
            Debug.Log("RaveSocial: initialized; current user " + user.raveId + (user.isGuest ? " (guest)" : string.Empty));
            if (callback != null)
            {
                callback(null);
            }
            Host.RunOnMainThread(SendBfgSdkInitialized);
        });
    }

    public static bool HasError(string error)
    {
        return !string.IsNullOrEmpty(error);
    }

    public static void ShowLoginScene(BigFishSignUpSceneCallback callback)
    {
        ShowScene("ShowLoginScene", callback, () =>
        {
            if (RaveUsersManager.Current.isGuest)
            {
                RaveUser account = Load(AccountPath()) ?? NewLocalPlayer();
                Save(AccountPath(), account);
                SetCurrent(account);
            }
        });
    }

    public static void LogOut(RaveCompletionCallback callback)
    {
        Debug.Log("RaveSocial: LogOut");
        Host.RunOnMainThread(() =>
        {
            if (!s_isInitialized)
            {
                if (callback != null)
                {
                    callback(NOT_INITIALIZED);
                }
                return;
            }
            SetCurrent(NewGuest());
            if (callback != null)
            {
                callback(null);
            }
        });
    }

    /// <summary>The account-info scene; the player logs out there (if logged in) and closes it.</summary>
    public static void ShowAccountInfoScene(BigFishSignUpSceneCallback callback)
    {
        ShowScene("ShowAccountInfoScene", callback, () =>
        {
            if (!RaveUsersManager.Current.isGuest)
            {
                SetCurrent(NewGuest());
            }
        });
    }

    // A Big Fish scene: in a later frame it does what the player does there and answers success,
    // or answers an error when Rave is not initialized.
    private static void ShowScene(string name, BigFishSignUpSceneCallback callback, Action playerActs)
    {
        Debug.Log("RaveSocial: " + name);
        Host.RunOnMainThread(() =>
        {
            if (!s_isInitialized)
            {
                Answer(callback, RaveCallbackResult.RaveResultError, NOT_INITIALIZED);
                return;
            }
            playerActs();
            Answer(callback, RaveCallbackResult.RaveResultSuccessful, null);
        });
    }

    private static void Answer(BigFishSignUpSceneCallback callback, RaveCallbackResult result, string error)
    {
        if (callback != null)
        {
            callback(result, null, error);
        }
    }

    private static void SetCurrent(RaveUser user)
    {
        Save(PathOf(CURRENT_FILE), user);
        RaveUsersManager.SetCurrent(user, true);
        Debug.Log("RaveSocial: current user " + user.raveId + (user.isGuest ? " (guest)" : " (" + user.displayName + ")"));
    }

    private static void SendBfgSdkInitialized()
    {
        GameObject target = GameObject.Find(RAVE_CONTROLLER_OBJECT);
        if (target == null)
        {
            Debug.LogWarning("RaveSocial: SendMessage: object " + RAVE_CONTROLLER_OBJECT + " not found");
            return;
        }
        target.SendMessage(BFG_SDK_INITIALIZED_MESSAGE);
    }

    private static RaveUser NewGuest()
    {
        return new RaveUser { isGuest = true, raveId = NewRaveId() };
    }

    private static RaveUser NewLocalPlayer()
    {
        string name = Environment.UserName;
        return new RaveUser
        {
            isGuest = false,
            raveId = NewRaveId(),
            username = name,
            displayName = name,
            email = name + "@localhost",
        };
    }

    private static string NewRaveId()
    {
        return Guid.NewGuid().ToString("N");
    }

    private static string PathOf(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    // The local player's account in the service's store (the same for every install).
    private static string AccountPath()
    {
        string folder = Environment.GetEnvironmentVariable(ACCOUNTS_DIR_VARIABLE);
        return Path.Combine(string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "rave-accounts") : folder, Environment.UserName + ".account");
    }

    private static RaveUser Load(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        var user = new RaveUser();
        user.Deserialize(File.ReadAllText(path));
        return user;
    }

    private static void Save(string path, RaveUser user)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, user.Serialize());
    }
}
