/*
 * Drives the main menu screen. Start fills the version, play and bonus texts, creates a
 * SmartLoginController bound to this view, and subscribes to three dispatcher events that
 * OnDestroy removes again. Revealing the screen takes one of two paths. If Rave is already
 * initialized by the second LateUpdate, a non-animated Hided transition is raised at once.
 * Otherwise OnRaveInitializedEvent raises an animated one later. Pressing Play raises a Showed
 * transition, and the Map scene loads only when that transition reports it has ended.
 */
using System.Collections.Generic;
using Config;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class MainScreenController : MonoBehaviour, IUserProfileView
{
    [SerializeField]
    private Text    m_textVersion   = null;
    [SerializeField]
    private Text    m_playButtonText    = null;
    [SerializeField]
    private Text    m_connectButtonText = null;

    [SerializeField]
    private Text    m_bonusCounText     = null;
    [SerializeField]
    private GameObject  m_bonusIco  = null;

    /// <summary>
    /// LateUpdate uses this counter only up to 2. After its second call it does nothing more.
    /// </summary>
    private int                 m_frame = 0;
    private SmartLoginController    m_smartLoginController = null;

    private void Start()
    {
        Logger.Log("MainScreenController: Start");

        m_textVersion.text =
            "v"+Versions.GetUserFriendlyGameVersion();

        m_smartLoginController = new SmartLoginController();
        // Registers this screen as the controller's profile view. OnDestroy releases the
        // controller.
        m_smartLoginController.RegisterView(this);


        m_playButtonText.text       = Localizator.Instance.Get("common.btn.play");
        // Shows the login bonus amount prefixed with "+", for example "+50" when LoginBonus is 50.
        m_bonusCounText.text = "+" + GameData.Instanse.LoginBonus;

        // Each listener added here is removed in OnDestroy, so the dispatcher keeps no handlers of
        // a destroyed screen.
        EventDispatcher.Instance.AddListener<RaveInitializedEvent>(OnRaveInitializedEvent);
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);

        EventDispatcher.Instance.AddListener<RaveInitializationStuckEvent>(OnRaveInitializationStuckEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<RaveInitializedEvent>(OnRaveInitializedEvent);
        EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        EventDispatcher.Instance.RemoveListener<RaveInitializationStuckEvent>(OnRaveInitializationStuckEvent);

        m_smartLoginController.OnDestroy();
    }

    private void OnRaveInitializationStuckEvent(RaveInitializationStuckEvent e)
    {
        Logger.Log("MainScreenController: OnRaveInitializationStuckEvent");
        DialogRaveInitializationStuck.CreateAndShow();
    }

    private void OnRaveInitializedEvent(RaveInitializedEvent e)
    {
        // This is the late path, taken when Rave was not ready at the LateUpdate check: the screen
        // is revealed with animation.
        EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
        {
            State = SceneTransitionState.Hided,
            Animated = true
        });
    }

    private void LateUpdate()
    {
        // The first call only advances the counter, so the Rave check below runs on the second
        // LateUpdate.
        if (m_frame == 0)
        {
            ++m_frame;
            return;
        }

        if (m_frame == 1)
        {
            ++m_frame;
            // When Rave is already ready, the listener is removed first so that
            // OnRaveInitializedEvent cannot raise a second Hided transition. The reveal is also
            // shown without animation.
            if (RaveController.Instance.IsInitialized)
            {
                Logger.Log("MainScreenController: Start: Raise StartSceneTransitionEvent: Hided");
                EventDispatcher.Instance.RemoveListener<RaveInitializedEvent>(OnRaveInitializedEvent);
                EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
                {
                    State = SceneTransitionState.Hided,
                    Animated = false
                });
            }
        }
    }

    private void OnSceneTransitionEndedEvent(SceneTransitionEndedEvent e)
    {
        // Only a finished Showed transition leads to loading Map. Hided transitions end with no
        // action here.
        if (e.State == SceneTransitionState.Showed)
        {
            ScenesManager.Instance.Load(Scenes.Map);
        }
    }

    public void OnBtnPlayClick()
    {
        GameSoundManager.PlayButtonClickEffect();
        Logger.Log("MainScreenController: OnBtnPlayClick: Raise StartSceneTransitionEvent: Showed");
        GameSoundManager.PlayButtonClickEffect();

        // The scene is not loaded here. OnSceneTransitionEndedEvent loads Map once this Showed
        // transition has ended.
        EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
        {
            State = SceneTransitionState.Showed,
            Animated = true
        });
    }

    //----883 (PROFILE:sm-1264)
    public void OnBtnConnectClick()
    {
        Logger.Log("MainScreenController: ConnectClick");
        m_smartLoginController.ProfileButtonClick("main_screen");   // no profile context for main screen
    }

    //---- 1.2.3.0 inApp testing
    public void OnDebugClick()
    {
        Logger.Log("OnDebugClick");
        // Starts buying the product at index 1 of PurchaseController's product list.
        PurchaseController.sharedInstance.processBeginPurchaseByIndex(1);
    }
    public void OnDebug2Click()
    {
        Logger.Log("OnDebug2Click");
        Dictionary<string,string> data = PurchaseController.sharedInstance.productInformationByIndex(1);
        // Logs a null result, an empty result and a filled result differently, and prints every
        // key and value pair only in the filled case.
        if (null == data)
        {
            Logger.Log("data == null");
        }
        else if( 0 == data.Count )
        {
            Logger.Log("data.Count == 0");
        }
        else
        {
            Logger.Log("data content:" );
            foreach (KeyValuePair<string,string> product in data)
            {
                Logger.LogFormat("key: {0}, value: {1}", product.Key, product.Value);
            }
        }
    }


    public void ToggleUiToLoggedState(string profileButtonText, string userId, string userName)
    {
        m_connectButtonText.text = profileButtonText;
        // While logged in, the bonus icon is always hidden.
        m_bonusIco.SetActive(false);
    }

    public void ToggleUiToNotLoggedState(string profileButtonText)
    {
        m_connectButtonText.text = profileButtonText;
        // A missing "LoginBonusUsed" value reads as false, so the icon shows until that value is
        // set to true.
        bool state = UserManager.Instance.GetValue("LoginBonusUsed", false);
        m_bonusIco.SetActive(!state);
    }
}
