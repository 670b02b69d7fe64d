/*
 * Emulates the Rave login service locally. A config handler loaded from or created as
 * RaveEmulator.xml holds a logged-in flag and a user id. Initialization, login and logout each
 * finish after a short random delay scheduled with DOTween, so their callbacks and events always
 * arrive later, never inside the call. The user id is the machine name, and the name and email are
 * built from it.
 */
using System;
using Backend;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

// ReSharper disable UseStringInterpolation

public class RaveEmulator
{
    private const string FIELD_ID = "user_id";
    private const string FIELD_IS_LOGGED_IN = "is_logged_in";

    private string m_dummyUserId;
    private Config.ConfigHandler m_config;

    private bool m_isInitialized;

    public bool IsInitialized
    {
        get { return m_isInitialized; }
    }

    public bool IsLoggedIn
    {
        get
        {
            return m_config.Data.GetValue<bool>(FIELD_IS_LOGGED_IN, false);
        }
    }

    public string UserId
    {
        get
        {
            // Null while logged out; an empty string if the flag is set but no id was stored.
            return IsLoggedIn ? m_config.Data.GetValue<string>(FIELD_ID, string.Empty) : null;
        }
    }

    public string UserName
    {
        get
        {
            return IsLoggedIn ? "Name_" + UserId : null;
        }
    }

    public string UserEmail
    {
        get
        {
            return IsLoggedIn ? UserId + "@gmail.com" : null;
        }
    }

    public RaveEmulator()
    {
        string raveEmulatorFile = "RaveEmulator.xml";
        m_dummyUserId = Environment.MachineName;

        m_config = new Config.ConfigHandler(false, true);

        // The first run writes the default config to RaveEmulator.xml; later runs load it, so
        // IsLoggedIn reads whatever that file holds.
        if (!PlayerPrefsFileSystem.Instance.IsFileExists(raveEmulatorFile))
        {
            m_config.SaveToFile(raveEmulatorFile);
        }
        else
        {
            m_config.LoadFromFile(raveEmulatorFile);
        }

        // IsInitialized stays false for 0.5 to 1 seconds, then flips to true and
        // RaveInitializedEvent is raised.
        DOTween.Sequence().AppendInterval(RandomUtils.FloatRange(0.5f, 1.0f)).AppendCallback(() =>
        {
            m_isInitialized = true;
            EventDispatcher.Instance.Raise(new RaveInitializedEvent());
        });
    }

    public void LogIn(RaveController.RaveLoginCallback onComplete)
    {
        // After a 0.1 to 1 second delay the machine name is stored as the user id and the callback
        // reports success with a null error.
        DOTween.Sequence().AppendInterval(RandomUtils.FloatRange(0.1f, 1.0f)).AppendCallback(() =>
        {
            m_config.Data.SetValue(FIELD_ID, m_dummyUserId);
            m_config.Data.SetValue(FIELD_IS_LOGGED_IN, true);

            onComplete(RaveCallbackResult.RaveResultSuccessful, null);
        });
    }

    public void LogOut(Action onComplete, bool manual)
    {
        DOTween.Sequence().AppendInterval(RandomUtils.FloatRange(0.1f, 1.0f)).AppendCallback(() =>
        {
            m_config.Data.SetValue(FIELD_ID, string.Empty);
            m_config.Data.SetValue(FIELD_IS_LOGGED_IN, false);

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void ManageProfile(BigFishSignUpSceneCallback callback)
    {
        var title = "[DEBUG]";
        var message = "Manage profile";
        var dialog = DialogGenericHelper
            .AddTitle<DialogMessageBox>(DialogMessageBox.CreateAndShow(), title)
            .SetMessage(message)
            .SetMessageAlignment(TextAnchor.MiddleCenter);

        DialogButtonDef logoutButton = new DialogButtonDef
        {
            ButtonType = DialogButtonType.Orange,
            Text = "Logout",
        };

        // Pressing Logout runs LogOut; only after its delay does it report success and close the
        // dialog.
        UnityAction logoutButtonAction = new UnityAction(() =>
        {
            LogOut(() =>
            {
                if (callback != null)
                {
                    callback.Invoke(RaveCallbackResult.RaveResultSuccessful, null, null);
                }

                dialog.CloseDialog();
            }, true);
        });

        dialog.AddNewButton(logoutButton, logoutButtonAction, false);

        // Closing the dialog also reports success but leaves the login state unchanged.
        dialog.SetCallbackOnCloseButton(new UnityAction(() =>
        {
            if (callback != null)
            {
                callback.Invoke(RaveCallbackResult.RaveResultSuccessful, null, null);
            }
        }));
    }
}
