/*
 * Draws a full-screen Unity immediate-mode test menu with GUILayout and forwards each button press
 * to a bfg SDK call or to PurchaseController. OnGUI picks one of two screens from _current_page,
 * which only showMainMenu and showInAppPurchase write. Start registers the notification handlers,
 * which mostly log; the main-menu notification also resets the page, and the cold-start one starts
 * branding. Purchase setup runs at the end of Start. Returning focus to the app calls
 * resumeUsingService.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GUIController : MonoBehaviour {

    /// <summary>
    /// MAIN_MENU is explicitly 0, so it is the value an uninitialised field of this enum holds.
    /// </summary>
    private enum LAYOUT_PAGE
    {
        MAIN_MENU = 0,
        IAB_MENU
    };
    /// <summary>
    /// Never assigned a starting value, so it begins as MAIN_MENU and the main screen is drawn
    /// first; OnGUI reads it on every pass.
    /// </summary>
    private LAYOUT_PAGE _current_page;

    /// <summary>
    /// The btn_ constants are the captions passed to GUILayout.Button, so the text shown on screen
    /// comes from here.
    /// </summary>
    private const string txt_main_title = "Main Menu";
    private const string txt_splash = "Splash";
    private const string btn_start_isplash = "Start iSplash";
    private const string btn_reset_isplash = "Reset iSplash";
    private const string txt_ratings = "Ratings";
    private const string btn_rate_game = "Rate Game";
    private const string btn_rate_mainMenuGiveFeedback = "Main Menu Give Feedback";
    private const string btn_rate_userDidSignificantEvent = "User Did Significant Event";
    private const string txtMoreGames = "More Games";
    private const string btn_show_more_games = "Show More Games";
    private const string txt_screens = "Screens";
    private const string btn_game_screen = "Game Screen";
    private const string txt_in_app_purchase = "In App Purchase";
    private const string btn_in_app_purchase = "IAP Screen";
    private const string txt_branding = "Branding";
    private const string btn_show_branding = "Show Branding";
    private const string btn_logCustomEvent = "Log Custom Event";
    private const string btn_deliverablePurchases = "Deliverable Purchases";

    private const string btn_back = "Back";

    /// <summary>
    /// Captions for the in-app purchase screen; each pairs with one On_*_btn_Click handler further
    /// down.
    /// </summary>
    private const string btn_unlock = "Unlock";
    private const string btn_restore = "Restore";
    private const string btn_consume = "Consume";
    private const string btn_buy_one = "Buy Hint Coins";
    private const string btn_buy_two = "Buy Highest Price";
    private const string btn_consume_one = "Consume Hint Coins";
    private const string btn_consume_two = "Consume Highest Price";
    private const string btn_get_inventory = "Get Inventory(Log)";

    /// <summary>
    /// Only changes state; the main screen appears on the next OnGUI pass.
    /// </summary>
    private void showMainMenu()
    {
        this._current_page = LAYOUT_PAGE.MAIN_MENU;
    }

    /// <summary>
    /// The notification handlers all take one String, the shape passed to
    /// NotificationCenter.AddObserver in Start, and each logs the argument it receives.
    /// </summary>
    public void bfgbranding_notification_completed(String notification)
    {
        Debug.Log ("bfgbranding_notification_completed: notification=" + notification);
    }

    /// <summary>
    /// Besides logging, returns the UI to the main screen, so an open purchase screen is left when
    /// this notification arrives.
    /// </summary>
    public void bfgpromodashboard_notification_mainmenu(String notification)
    {
        Debug.Log ("bfgpromodashboard_notification_mainmenu: notification=" + notification);
        this.showMainMenu ();
    }

    /// <summary>
    /// Registered under BFGPROMODASHBOARD_NOTIFICATION_CONTINUE, not a cold-start name; calls
    /// setParentViewController and then startBranding, in that order.
    /// </summary>
    public void bfgpromodashboard_notification_coldstart(String notification)
    {
        Debug.Log ("bfgpromodashboard_notification_coldstart: notification=" + notification);
        bfgManager.setParentViewController ();
        bfgManager.startBranding ();
    }

    /// <summary>
    /// Registered under BFGPROMODASHBOARD_NOTIFICATION_APPLICATION_RESUMED and only logs.
    /// </summary>
    public void bfgpromodashboard_notification_warmstart(String notification)
    {
        Debug.Log ("bfgpromodashboard_notification_warmstart: notification=" + notification);
    }

    public void bfg_notification_placement_content_opened(String notification)
    {
        Debug.Log ("bfg_notification_placement_content_opened: notification=" + notification);
    }

    public void bfg_notification_placement_content_closed(String notification)
    {
        Debug.Log ("bfg_notification_placement_content_closed: notification=" + notification);
    }
	// Used for initializaton
    void Start()
    {
        // Every observer is added before PurchaseController setup, so handlers are already
        // registered when setup runs.
        Debug.Log ("Begin Start processing 'Start' event.");

        NotificationCenter.Instance.AddObserver(bfgbranding_notification_completed, "BFGBRANDING_NOTIFICATION_COMPLETED");

        NotificationCenter.Instance.AddObserver(bfgpromodashboard_notification_mainmenu,  "BFGPROMODASHBOARD_NOTIFICATION_MAINMENU");
        NotificationCenter.Instance.AddObserver(bfgpromodashboard_notification_coldstart,  "BFGPROMODASHBOARD_NOTIFICATION_CONTINUE");
        NotificationCenter.Instance.AddObserver(bfgpromodashboard_notification_warmstart,  "BFGPROMODASHBOARD_NOTIFICATION_APPLICATION_RESUMED");

        NotificationCenter.Instance.AddObserver(bfg_notification_placement_content_opened, "BFG_NOTIFICATION_PLACEMENT_CONTENT_OPENED");
        NotificationCenter.Instance.AddObserver(bfg_notification_placement_content_closed, "BFG_NOTIFICATION_PLACEMENT_CONTENT_CLOSED");

        Debug.Log ("'Start' event: Purchase Controller Setup.");
        PurchaseController.sharedInstance.setup ();
    }

    // Update is called once per frame
    void Update () 
    {
    }

    /// <summary>
    /// Logs its argument; same single-string shape as the notification handlers above.
    /// </summary>
    public void TestHandler(string notificationArg) 
    {
        Debug.Log ("TestHandler received: " + notificationArg);
    }   

    void startiSplash() 
    { 
    }

    void resetiSplash() 
    {
    }

    void showGameScreen() 
    {
    }

    /// <summary>
    /// Switches the page; the purchase screen replaces the main one from the next OnGUI pass.
    /// </summary>
    void showInAppPurchase()
    {
        this._current_page = LAYOUT_PAGE.IAB_MENU;
    }

    /// <summary>
    /// Unlike the cold-start handler, calls startBranding without calling setParentViewController
    /// first.
    /// </summary>
    void showBranding() 
    {
        bfgManager.startBranding();
    }

    /// <summary>
    /// The On_*_Click methods run inside OnGUI, from the render method that drew the button, when
    /// GUILayout.Button reports a click.
    /// </summary>
    void On_Main_btn_start_isplash_Click() 
    {
        this.startiSplash();
    }

    void On_Main_btn_reset_isplash_Click() 
    {
        this.resetiSplash();
    }

    /// <summary>
    /// The three rating buttons forward to bfgRating with no arguments.
    /// </summary>
    void On_Main_btn_rate_game_Click() 
    {
        bfgRating.mainMenuRateApp ();
    }

    void On_Main_btn_rate_mainMenuGiveFeedback_Click() 
    {
        bfgRating.mainMenuGiveFeedback ();
    }

    void On_Main_btn_rate_userDidSignificantEvent_Click() 
    {
        bfgRating.userDidSignificantEvent ();
    }

    void On_Main_btn_show_more_games_Click() 
    {
        bfgManager.showMoreGames ();
    }

    void On_Main_btn_game_screen_Click() 
    {
        this.showGameScreen();
    }

    void On_Main_btn_in_app_purchase_Click() 
    {
        this.showInAppPurchase();
    }

    void On_Main_btn_show_branding_Click() 
    {
        this.showBranding();
    }

    /// <summary>
    /// Sends seven events that share the same dictionary and the fixed numbers 27 and 1. Only the
    /// event name and the last three strings change. For example, api_login3 passes "a" and two
    /// empty strings, api_login4 passes three empty strings, and api_login7 passes three nulls.
    /// </summary>
    void On_Main_btn_logCustomEvent_Click()
    {
        // Dictionary.Add throws on a duplicate key, so each key below must stay distinct.
        Dictionary<string, string> customData = new Dictionary<string, string>(); 
        customData.Add("user_id", "test-user-id");
        customData.Add("rave_id", "test-rave-id");
        customData.Add("coin", "11700");
        customData.Add("vip_pt", "0");
        customData.Add("acc_vip_pt", "0");
        customData.Add("level", "1");
        customData.Add("tier", "1");
        bfgGameReporting.logCustomEvent("api_login", 27, 1, "-", "Android", "-", customData);
        bfgGameReporting.logCustomEvent("api_login2", 27, 1, "a", "b", String.Empty, customData);
        bfgGameReporting.logCustomEvent("api_login3", 27, 1, "a", String.Empty, String.Empty, customData);
        bfgGameReporting.logCustomEvent("api_login4", 27, 1, String.Empty, String.Empty, String.Empty, customData);
        bfgGameReporting.logCustomEvent("api_login5", 27, 1, "a", "b", null, customData);
        bfgGameReporting.logCustomEvent("api_login6", 27, 1, "a", null, null, customData);
        bfgGameReporting.logCustomEvent("api_login7", 27, 1, null, null, null, customData);
    }

    void On_Main_btn_deliverablePurchases_Click()
    {
        // Starts empty and is filled through ref; if the call leaves it untouched, the log shows
        // an empty value.
        String outStr = String.Empty;
        bfgPurchase.deliverablePurchases(ref outStr);
        Debug.Log ("On_Main_btn_deliverablePurchases_Click: deliverablePurchases=" + outStr);
    }

    /// <summary>
    /// Back only resets the page; it calls nothing on PurchaseController.
    /// </summary>
    void On_Back_button_Click () 
    {
        this.showMainMenu();
    }

    /// <summary>
    /// Purchase buttons delegate to the shared PurchaseController; product indexes are fixed per
    /// button: 0 for Consume, 1 for the Buy1/Consume1 pair, and 2 for the Buy2/Consume2 pair.
    /// </summary>
    void On_Restore_btn_Click () 
    {
        PurchaseController.sharedInstance.processRestorePurchase();
    }

    void On_Consume_btn_Click () 
    {
        PurchaseController.sharedInstance.processConsumeProductByIndex(0);
    }

    void On_Unlock_btn_Click () 
    {
        // Unlock starts a purchase without an index, unlike Buy1 and Buy2.
        PurchaseController.sharedInstance.processBeginPurchase();
    }

    void On_Buy1_btn_Click () 
    {
        PurchaseController.sharedInstance.processBeginPurchaseByIndex(1);
    }
    
    void On_Buy2_btn_Click () 
    {
        PurchaseController.sharedInstance.processBeginPurchaseByIndex(2);
    }

    void On_Consume1_btn_Click () 
    {
        PurchaseController.sharedInstance.processConsumeProductByIndex(1);
    }
    
    void On_Consume2_btn_Click () 
    {
        PurchaseController.sharedInstance.processConsumeProductByIndex(2);
    }

    /// <summary>
    /// Lays out four rows in a screen-sized area: Back; Unlock, Restore and Consume; Buy Hint Coins
    /// and Consume Hint Coins; Buy Highest Price and Consume Highest Price. Every Begin call is
    /// matched by an End in reverse order. Unity reports layout errors if a pair is left
    /// unbalanced.
    /// </summary>
    void RenderIABScreen ()
    {
        GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height));
        GUILayout.BeginVertical ();
        
        GUILayout.BeginVertical ();
        // The row does not expand vertically, so rows keep their natural height while the buttons
        // in a row share its width.
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (false));
        // Clicking Back switches the page mid-pass, but the rest of this pass still draws the
        // purchase screen; the main screen appears on the next call.
        if (GUILayout.Button (btn_back, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Back_button_Click ();
        }
        GUILayout.EndHorizontal ();
        GUILayout.EndVertical ();
        
        GUILayout.BeginVertical ();
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (false));
        if (GUILayout.Button (btn_unlock, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Unlock_btn_Click (); 
        }
        if (GUILayout.Button (btn_restore, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Restore_btn_Click ();
        }
        if (GUILayout.Button (btn_consume, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Consume_btn_Click ();
        }
        GUILayout.EndHorizontal ();
        GUILayout.EndVertical ();

        GUILayout.BeginVertical ();
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (false));
        if (GUILayout.Button (btn_buy_one, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Buy1_btn_Click ();
        }
        if (GUILayout.Button (btn_consume_one, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Consume1_btn_Click ();
        }
        GUILayout.EndHorizontal ();
        GUILayout.EndVertical ();
        
        GUILayout.BeginVertical ();
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (false));
        if (GUILayout.Button (btn_buy_two, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Buy2_btn_Click ();
        }
        if (GUILayout.Button (btn_consume_two, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Consume2_btn_Click ();
        }
        GUILayout.EndHorizontal ();
        GUILayout.EndVertical ();
        
        GUILayout.EndVertical ();
        GUILayout.EndArea ();
    }

    /// <summary>
    /// Lays out three rows inside a screen-sized area: the two iSplash buttons; the three rating
    /// buttons beside More Games; and Game Screen, IAP Screen and Show Branding. Every group
    /// expands in both directions, so the rows share the full screen height.
    /// </summary>
    void RenderMainScreen ()
    {
        GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height)); 
        GUILayout.BeginVertical (); 

        GUILayout.BeginVertical (); 
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        if (GUILayout.Button (btn_start_isplash, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_start_isplash_Click (); 
        }
        if (GUILayout.Button (btn_reset_isplash, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_reset_isplash_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        
        // This row holds two vertical columns, so the three rating buttons and More Games sit side
        // by side.
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true));
        GUILayout.BeginVertical ();
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        if (GUILayout.Button (btn_rate_game, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_rate_game_Click (); 
        }
        if (GUILayout.Button (btn_rate_mainMenuGiveFeedback, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_rate_mainMenuGiveFeedback_Click (); 
        }
        if (GUILayout.Button (btn_rate_userDidSignificantEvent, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_rate_userDidSignificantEvent_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        
        GUILayout.BeginVertical (); 
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        if (GUILayout.Button (btn_show_more_games, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_show_more_games_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        GUILayout.EndHorizontal (); 
        
        // Three one-button columns split the last row's width evenly.
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        GUILayout.BeginVertical (); 
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        if (GUILayout.Button (btn_game_screen, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_game_screen_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        
        GUILayout.BeginVertical (); 
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        // Takes effect from the next OnGUI pass; this pass finishes drawing the main screen.
        if (GUILayout.Button (btn_in_app_purchase, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_in_app_purchase_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        
        GUILayout.BeginVertical (); 
        GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true)); 
        if (GUILayout.Button (btn_show_branding, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true))) {
            this.On_Main_btn_show_branding_Click (); 
        }
        GUILayout.EndHorizontal (); 
        GUILayout.EndVertical (); 
        GUILayout.EndHorizontal (); 
        
        GUILayout.EndVertical ();
        GUILayout.EndArea ();
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame, for layout and for repaint, so the page is
    /// re-read and the whole screen rebuilt each time.
    /// </summary>
    void OnGUI () 
    {
        switch (this._current_page) 
        {
        case LAYOUT_PAGE.MAIN_MENU:
            this.RenderMainScreen();
            break;
        case LAYOUT_PAGE.IAB_MENU:
            this.RenderIABScreen();
            break;
        // Any value outside the two pages falls back to the main screen.
        default:
            this.RenderMainScreen();
            break;
        }
    }

    /// <summary>
    /// Unity passes true when the app gains focus and false when it loses it; only regaining focus
    /// calls resumeUsingService, and losing focus does nothing.
    /// </summary>
    void OnApplicationFocus (bool focusStatus)
    {
        if (focusStatus)
        {
            Debug.Log ("OnApplicationFocus processing 'onResume' event.");
            bfgPurchaseAndroid.resumeUsingService();
        }
    }
}
