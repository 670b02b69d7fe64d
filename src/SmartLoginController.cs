/*
 * Keeps registered profile views in step with the social login state and runs the sync step that
 * follows a login. The constructor subscribes to login, logout, error, cancel and initialization
 * events. OnDestroy has to be called to remove them, since the class is not a MonoBehaviour. A
 * profile button click either opens profile management or starts a login, whose result comes back
 * as events. After a login, the sync status decides whether to wait for SyncStatusChangedEvent,
 * open the sync dialog to the map, or pay a one-time coin bonus.
 */
using System.Collections.Generic;
using Sellevo.Core;
using Social;
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = Sellevo.Core.Logger;


public class SmartLoginController
{
    /// <summary>
    /// UpdateViews refreshes views in list order, and RegisterView refuses duplicates.
    /// </summary>
    public readonly List< IUserProfileView > m_views = new List< IUserProfileView >();

    # region init

    public
    SmartLoginController() {
        LeakWatcher.Instance.Ctor( this );
        
        // Subscribe on social events
        EventDispatcher.Instance.AddListener< SocialLogInEvent >(     OnLogInEvent         , ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener< SocialLogOutEvent >(    OnLogOutEvent        , ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener< SocialLogInErrorEvent >( OnSocialLogInErrorEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener< SocialLogInCancelledEvent >(    OnSocialLogInCancelledEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener< RaveInitializedEvent > ( OnRaveInitializedEvent, ListnerPriority.Normal);
    }

    // It is required, because game may restart, and we leak listener to static controller
    //
    public
    void OnDestroy() {
        // Besides the constructor's listeners, this also removes the SyncStatusChangedEvent
        // listener that OnLogInEvent may have added.
        LeakWatcher.Instance.Dtor( this );
        
        EventDispatcher.Instance.RemoveListener< SocialLogInEvent >(     OnLogInEvent         , ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener< SocialLogOutEvent >(    OnLogOutEvent        , ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener< SocialLogInErrorEvent >( OnSocialLogInErrorEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener< SyncStatusChangedEvent >(      OnSyncStatusChangedEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener< SocialLogInCancelledEvent >( OnSocialLogInCancelledEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener< RaveInitializedEvent > ( OnRaveInitializedEvent, ListnerPriority.Normal);

    }

    private void OnRaveInitializedEvent(RaveInitializedEvent e){
        UpdateViews("OnRaveInitializedEvent");
        // An automatic login starts only when a user exists but is not connected to the backend
        // and there is an internet connection; otherwise the method only logs.
        if (SocialController.Instance.IsRaveUserExistsButNotConnectedToBackend()) {
            Logger.Log("IsRaveUserExistsButNotConnectedToBackend == true, AUTOLOGIN initiated");
            if(bfgManager.checkForInternetConnection()){
                SocialController.Instance.ProcessRaveLogin(true, "automatic");    
            }else{
                Logger.Log("Skipped by no internet connection");
            }
        } else {
            Logger.Log("IsRaveUserExistsButNotConnectedToBackend == false, AUTOLOGIN not required");
        }
    }
    ///
    /// Public API:
    ///
    public void
    RegisterView( IUserProfileView view ) {
        // A view is added once, and adding it refreshes every view, so the new one shows the
        // current state at once.
        if ( !m_views.Contains( view ) ) {
            m_views.Add( view );
            UpdateViews("RegisterView");
        }
    }
    

    public void
    DeregisterView( IUserProfileView view ) {
        if ( m_views.Contains( view ) ) {
            m_views.Remove( view );
        }
    }


    private void OnSocialLogInCancelledEvent(SocialLogInCancelledEvent e){
        // Cancelling only hides the loading dialog; views are not refreshed.
        EventDispatcher.Instance.Raise(new HideLoadingEvent());
    }





    public void ProfileButtonClick(string analytics) {

        GameSoundManager.PlayButtonClickEffect();

        // When offline, the no-internet error is shown and no loading dialog is opened.
        if (!bfgManager.checkForInternetConnection()) {
            StandardDialogsFactory.ShowNoInternetError(null);
            return;
        }

        DialogLoading.CreateAndShow();

        // This check runs after the loading dialog is opened; on failure, only the error dialog is
        // added.
        if (!SocialController.Instance.IsInitialized) {
            Logger.Log("!SocialController.Instance.IsInitialized.");
            StandardDialogsFactory.ShowError(Localizator.Instance.Get("dlg.rave.init.error.message"));
            return;
        }

        if (SocialController.Instance.IsUserLoggedIn) {
            // Management reports back through this callback: the loading dialog hides, views
            // refresh, and if the user logged out during management, SyncController.OnLogout runs.
            SocialController.Instance.ManageProfile(() =>{
                EventDispatcher.Instance.Raise(new HideLoadingEvent());
                UpdateViews("ProfileButtonClick, ManageProfile callback");
                if (!SocialController.Instance.IsUserLoggedIn) {
                    SyncController.Instance.OnLogout();
                }
                return;
            });
        }
        else {
            // The result arrives later as one of the subscribed social events.
            SocialController.Instance.LogIn(analytics);
        }
    }



    /// Events listeners
    private void OnLogInEvent(SocialLogInEvent e)
    {
        Logger.Log("SmartLoginController: OnLogInEvent");
        UpdateViews("OnLogInEvent");

        var syncStatus = SyncController.Instance.GetSyncStatus();
        // Unknown and NoData subscribe before calling OnLogin, so a status change raised by that
        // call reaches this controller. Loading only waits for the change, DataAvailable and Error
        // are handled at once, and any other value throws.
        switch ( syncStatus ) {
            
            case SyncStatus.Unknown:
                // Not Synced -> ask for sync data
                EventDispatcher.Instance.AddListener<SyncStatusChangedEvent>(OnSyncStatusChangedEvent, ListnerPriority.Normal);
                SyncController.Instance.OnLogin();
                break;

            case SyncStatus.NoData:
                // Already Synced, and no cloud data found -> continue only
                EventDispatcher.Instance.AddListener<SyncStatusChangedEvent>(OnSyncStatusChangedEvent, ListnerPriority.Normal);
                SyncController.Instance.OnLogin();
                break;

            case SyncStatus.Loading:
                // Any other status -> attach for OnStatusChanged Event listener
                EventDispatcher.Instance.AddListener<SyncStatusChangedEvent>(OnSyncStatusChangedEvent, ListnerPriority.Normal);
                break;

            case SyncStatus.DataAvailable:
                // Already Synced, there are some data to Navigate to Map ??? WATCH OUT !!
            case SyncStatus.Error:
                // Display Error -> Navigate to Map ??? WATCH OUT !!
                ProcessSyncStatus( syncStatus );
                break;

            default:
                throw  new System.IndexOutOfRangeException();
        }
    }

    private void OnSocialLogInErrorEvent( SocialLogInErrorEvent e ) {
        Logger.Log("SmartLoginController: OnSocialLogInErrorEvent: error: " + e.Error);
        UpdateViews("OnSocialLogInErrorEvent");
        EventDispatcher.Instance.Raise(new HideLoadingEvent());
        if (e.Error != null) {
            StandardDialogsFactory.ShowError(e.Error);
        }
    }

    private void OnLogOutEvent( SocialLogOutEvent e ) {
        Logger.Log("SmartLoginController: OnLogOutEvent" );
        EventDispatcher.Instance.Raise(new HideLoadingEvent());
        UpdateViews("OnLogOutEvent");
    }

    private void
    UpdateViews(string tag = "") {
        var isUserLoggedIn  = SocialController.Instance.IsUserLoggedIn;
        var userId          = SocialController.Instance.UserId;
        var userName        = SocialController.Instance.UserName;

        var baseBtnTitle   = Localizator.Instance.Get( "profile.btn.login" );
        var profileBtnText = Localizator.Instance.Get( "profile.btn.manage" );

        // Logged-in views get the manage text along with the user id and name; the others get the
        // login text.
        var btnText = !isUserLoggedIn ? baseBtnTitle : profileBtnText;

        foreach ( var v in m_views ) {
            if ( isUserLoggedIn )
                v.ToggleUiToLoggedState( btnText, userId, userName);
            else
                v.ToggleUiToNotLoggedState( btnText );
        }
        Logger.Log("SmartLoginController: UpdateViews: " + tag + " " + btnText);
    }
    

    # endregion

    # region events listeners
    /// Events
    ///
    private void OnSyncStatusChangedEvent( SyncStatusChangedEvent e  )
    {
        Logger.Log("SmartLoginController: OnSyncStatusChangedEvent: " + e.SyncStatus);
        ProcessSyncStatus( e.SyncStatus );
    }

    private void ProcessSyncStatus( SyncStatus syncStatus )
    {
        // Loading leaves the listener attached, so the next status change is still handled.
        if ( syncStatus == SyncStatus.Loading ) {
            // Stay silent
            return;
        }

        EventDispatcher.Instance.RemoveListener< SyncStatusChangedEvent >(OnSyncStatusChangedEvent,  ListnerPriority.Normal );
        EventDispatcher.Instance.Raise(new HideLoadingEvent());

        // Cloud data marks the bonus as used without paying it and opens the sync dialog. Any
        // other final status, Error included, pays the bonus only the first time, guarded by
        // LoginBonusUsed.
        if ( syncStatus == SyncStatus.DataAvailable ) {
            // Give one time only login bonus if has cloud data !
            Config.UserManager.Instance.SetValue("LoginBonusUsed", true);
            GoToMapThroughtSyncDialog();
        } 
        else if (!Config.UserManager.Instance.GetValue("LoginBonusUsed", false)) {
            Config.UserManager.Instance.SetValue("LoginBonusUsed", true);
            AnalyticsEvents.SendFirstLoginEvent();
            var bonus = GameData.Instanse.LoginBonus;

            var msg = StandardDialogsFactory.ShowWithTitleMessageAndOk(Localizator.Instance.Get("dialog.login.bonus.title"),
                string.Format(Localizator.Instance.Get("dialog.login.bonus.message"),
                    bonus));

            // The coins, in the amount shown in the message, are added only after the dialog
            // finishes its hide animation.
            msg.SetCallbackOnEvent(DialogState.EndHideAnimation, () =>
            {
                CurrencyHelper.AddResource(CurrencyType.Coin, bonus, "login_bonus");
            });
        }
    }

    private static void GoToMapThroughtSyncDialog()
    {
        // Both the cloud and local choices load the map, cancel uses Scenes.Unknown, and the
        // pending progress comes from SyncController.
        var param = new DialogSyncDef{PendingProgress           = SyncController.Instance.PendingProgress,
                                      SceneToLoadOnCloudSync    = Scenes.Map,
                                      SceneToLoadOnLocalSync    = Scenes.Map,
                                      SceneToLoadOnCancel       = Scenes.Unknown,
                                      ShowLoadingOnSceneChange  = true
        };

        DialogSync.CreateAndShow(param);
    }
    #endregion
 }
