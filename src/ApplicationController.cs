using System.Collections;
using Social;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// The application's root, kept across scenes from the boot scene on. It loads the player's
/// progress and levels, owns the PurchaseService, starts the cloud sync, the update check and
/// analytics, and handles the application going to background and back, and the back key.
/// </summary>
public class ApplicationController : MonoBehaviour
{
    private static ApplicationController s_instance;

    private PurchaseService m_purchaseService;
    private bool m_isPaused;

    public static ApplicationController Instance
    {
        get { return s_instance; }
    }

    public PurchaseService PurchaseService
    {
        get { return m_purchaseService; }
    }

    public bool IsPaused
    {
        get { return m_isPaused; }
    }

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);
        Logger.Log("ApplicationController: Awake");

        UserManagerInitializer.Initialize();
        m_purchaseService = new PurchaseService();
        AnalyticsController.Instance.IsEnabled = true;

        LocalNotificationsController.UnscheduleAll();
        LocalNotificationsController.ResetIconBadge();
    }

    /// <summary>
    /// Level rewards are read from the level files in the bundles, which are loaded by the time the
    /// first scene (Main) is.
    /// </summary>
    private IEnumerator Start()
    {
        while (ScenesManager.Instance.CurrentScene == Scenes.Unknown)
        {
            yield return null;
        }

        LevelsController.Instance.InitRewardsDictionary();
        Logger.LogFormat("ApplicationController: {0} levels loaded", LevelsController.Instance.GetLevelsCount());
        SyncController.Instance.OnApplicationStart();
        UpdatesManager.Instance.CheckForcedUpdate();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKey();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == m_isPaused)
        {
            return;
        }

        m_isPaused = pauseStatus;
        if (pauseStatus)
        {
            OnGoToBackground();
        }
        else
        {
            OnGoToForeground();
        }
    }

    private void OnGoToBackground()
    {
        Logger.Log("ApplicationController: go to background");
        PlayingTime.Instance.OnBackground();
        SyncController.Instance.OnGoToBackground();
        LocalNotificationsController.ComeBack();
    }

    private void OnGoToForeground()
    {
        Logger.Log("ApplicationController: go to foreground");
        LocalNotificationsController.UnscheduleAll();
        LocalNotificationsController.ResetIconBadge();
        SyncController.Instance.OnGoToForeground();
    }

    private void OnBackKey()
    {
        Logger.Log("ApplicationController: back key");
        EventDispatcher.Instance.Raise(new HardwareButtonEvent { KeyCode = KeyCode.Escape });
        if (InputController.Instance.InputEnabled)
        {
            DialogsController.Instance.CloseLastDialogUsingBackKey();
        }
    }
}
