using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using UnityEngine;
#if UNITY_ANDROID
using System.Security.Cryptography;
#endif
using Config;
using Sellevo.Core;
using Sellevo.Core.SimpleJSON;

using CodeStage.AntiCheat.ObscuredTypes;

 public class PurchaseController : MonoBehaviour
{
	private static PurchaseController _sharedInstance;
	private bool _billing_initialize_succeeded;
	private bool _purchase_state_update_requested;
	
	private bool[] purchaseStatus;
	private bool[] canStartPurchaseStatus;
	public static string NOTIFICATION_GAME_PURCHASE_STATE_CHANGED = "NOTIFICATION_GAME_PURCHASE_STATE_CHANGED";

	/// Maximum length of a logged chunk of receipt data
	private const int MAX_BUNDLE_SIZE = 200;

	public static readonly List<string> productids = new List<string> {
			"com.bigfishgames.robinlegendsgoogle.coins2tier",// TIER2
			"com.bigfishgames.robinlegendsgoogle.coins5tier",// TIER3
			"com.bigfishgames.robinlegendsgoogle.coins10tier",// TIER4
			"com.bigfishgames.robinlegendsgoogle.coins20tier",// TIER5
			"com.bigfishgames.robinlegendsgoogle.coins40tier",// TIER6
			"com.bigfishgames.robinlegendsgoogle.coins60tier",// TIER7
			"com.bigfishgames.robinlegendsgoogle.starterpack1" // TIER8
    };
    public static readonly Dictionary<string, string> Tiers = new Dictionary<string, string> {
		{ "com.bigfishgames.robinlegendsgoogle.coins2tier", "1" },
		{ "com.bigfishgames.robinlegendsgoogle.coins5tier", "2" },
		{ "com.bigfishgames.robinlegendsgoogle.coins10tier", "3" },
		{ "com.bigfishgames.robinlegendsgoogle.coins20tier", "4" },
		{ "com.bigfishgames.robinlegendsgoogle.coins40tier", "5" },
		{ "com.bigfishgames.robinlegendsgoogle.coins60tier", "6" },
		{ "com.bigfishgames.robinlegendsgoogle.starterpack1", string.Empty }
	};

    public static PurchaseController sharedInstance {
        get {
            return _sharedInstance;
        }
    }
    
    public void Awake() {
        Logger.Log ("PurchaseController: Awake");
        _sharedInstance = this;
    	Init();
        DontDestroyOnLoad(this);
    }
    
    public void Start() {
    	Logger.Log ("PurchaseController: Start");
		setup();
    }
	/////////////////////////////// Init
    #region Hide from BFG scripting
    /// @cond BFG_INTERNAL

	/// A convenience method that returns the first Product ID of your vector full of \link productids \endlink
	/// @return first product id
	public static string getProductID()
    {
        // 1. Return the first product id.
        return productids[0];
    }

    public bool IsBillingInitializeSucceeded
    {
        get
        {
            return _billing_initialize_succeeded;
        }
    }

	/// @cond OBSOLETE

	/// @deprecated
	/// @return the product information for your first SKU
	public System.Collections.Generic.Dictionary<string, string> productInformation()
	{
		return bfgPurchaseAndroid.productInformation(getProductID());
	}

	/// @endcond
    
	/// A proxy that returns product information for the given product id
    public System.Collections.Generic.Dictionary<string, string> productInformation(string productId)
    {
        return bfgPurchaseAndroid.productInformation(productId);
    }

	/// Returns product information using index of \link productids \endlink
    public System.Collections.Generic.Dictionary<string, string> productInformationByIndex(int index)
    {
        return bfgPurchaseAndroid.productInformation(productids[index]);
    }

    // Code that sets up base data structures and registers for the purchase notifications.
    private void Init()
    {
        Logger.Log ("PurchaseController: Init");

        // 1. Set association productid <-> purchase_state

        int nitems = productids.Count;
        purchaseStatus = new bool[nitems];
        // Initialize to NOT SET for all items
        for (int i=0; i<nitems; i++)
            purchaseStatus[i] = false;

        // 1.B. Set in store status
        canStartPurchaseStatus = new bool[nitems];
        for (int i=0; i<nitems; i++) canStartPurchaseStatus[i] = false;

		NotificationCenter.Instance.AddObserver(notification_purchase_productinformation,"NOTIFICATION_PURCHASE_PRODUCTINFORMATION");
		NotificationCenter.Instance.AddObserver(notification_purchase_succeeded,"NOTIFICATION_PURCHASE_SUCCEEDED");
        NotificationCenter.Instance.AddObserver(notification_purchase_failed,"NOTIFICATION_PURCHASE_FAILED");
		NotificationCenter.Instance.AddObserver(notification_restore_succeeded,"NOTIFICATION_RESTORE_SUCCEEDED");
		NotificationCenter.Instance.AddObserver(notification_restore_failed,"NOTIFICATION_RESTORE_FAILED");
		NotificationCenter.Instance.AddObserver(notification_billing_init_succeeded, "NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED");
		NotificationCenter.Instance.AddObserver(notification_billing_init_failed, "NOTIFICATION_BILLING_INITIALIZE_FAILED");

		NotificationCenter.Instance.AddObserver(notification_consume_succeeded, "NOTIFICATION_PURCHASE_CONSUMPTION_SUCCEEDED");
		NotificationCenter.Instance.AddObserver(notification_consume_failed, "NOTIFICATION_PURCHASE_CONSUMPTION_FAILED");
		NotificationCenter.Instance.AddObserver (notification_askuser, "NOTIFICATION_PURCHASE_ASKUSER");

		NotificationCenter.Instance.AddObserver(notification_purchase_succeeded_with_receipt, "NOTIFICATION_PURCHASE_SUCCEEDED_WITH_RECEIPT");
		Logger.Log ("PurchaseController constructor ... END");
	} // ... End of constructor
    /// @endcond
    #endregion
	
	/// Sets up the PurchaseController and waits for a player to login.
	///
	/// In the On Purchase Billing service setup, Android cannot succeed or fail before
	/// the BFG Unity SDK's private bfgPurchaseAndroid object is set to a valid Android
	/// object. Attempting to do so produces an IllegalStateException, followed shortly
	/// by a crash.
	///
	/// To address this condition, Android -> Unity SendMessage() calls are perform all
	/// initial service binding activity and associate the currently running activity with
	/// the send target. While initial service binding is performed, the Billing service
	/// attempuckts to validate that In-App Billing for Billing V3 is supported correctly.
	/// During this period, Android notifies the service of either success or failure of
	/// this setup setp.
	///
	/// If this step succeeds, the OnBillingSetupSucceeded() callback is invoked, otherwise
	/// the OnBillingSetupFailed() callback is invoked.
	///
	/// Should this step takes too long to elapse, a time-out occurs in the Unity framework,
	/// which cannot control or restart the underlying Android service. Instead, a wait is
	/// signaled to the player, who must restart the application for a second attempt at
	/// the connect/validate process.
	///
	/// Should a second attempt be successful, a second OnBillingSetupSucceeded callback will
	/// also be received. Even so, it is important to only call this function ONE TIME per
	/// application execute.
	public void setup()
    {
		Logger.Log ("PurchaseController: setup");
    	bfgPurchaseAndroid.setupService();
		bfgPurchaseAndroid.startUsingService();
		Logger.Log ("PurchaseController: end");
    }

	/// @cond BFG_INTERNAL

    // Cleanup the Android service.
    public void cleanupService()
    {
        Logger.Log ("PurchaseController: cleanupService");
        
        bfgPurchaseAndroid.cleanupService();

        /// Must perform "set ready" setup on every "cleanupservice".
		_billing_initialize_succeeded = false;
		
		Logger.Log ("PurchaseController: cleanupService END");
    }
    
	/// @endcond

	/// Informs the client if the local system believes the purchase to be complete or not.
	/// This function is generally used for non-consumable purchases only.
    public bool isInInventory()
    {
		Logger.Log ("PurchaseController: ");
        return isInInventory(getProductID());
    }
    
    /// This is mostly a convenience function that wraps \link productids \endlink into \link isInInventory(int) \endlink.
    /// @param productId the productId for which you're enquiring to see if the player owns it in-game (e.g. \link containsProductID \endlink)
    public bool isInInventory(string productId)
    {
        Logger.Log ("PurchaseController: isInInventory: " + productId);
        return isInInventoryByIndex(productids.IndexOf(productId));
    }
    
    /// Returns a boolean indicating if your a specific productid in your vector full of \link productids \endlink.
    /// You can iterate over this vector to see what status each productid is in by flagging this function true or false on \link processBeginPurchase \endlink \link notification_purchase_failed \endlink \link notification_purchase_succeeded \endlink \link notification_restore_failed \endlink \link notification_restore_succeeded \endlink.
    /// @param index atomically index into productids vector
    /// @return a boolean indicating if the productid isInInventory
    public bool isInInventoryByIndex(int index)
    {
        Logger.Log("PurchaseController: isInInventoryByIndex: " + index);
        if ((index >= 0) && (purchaseStatus != null) && (index < purchaseStatus.Length))
            return purchaseStatus[index];

        return false;
    }

    public void setIsInInventoryByIndex(int index, bool setval)
    {
        Logger.Log ("PurchaseController: setIsInInventoryByIndex: " + index + "setval: " + setval);
        if ((index >= 0) && (purchaseStatus != null) && (index < purchaseStatus.Length))
            purchaseStatus[index] = setval;

    }

	/// Returns a boolean indicating if your a specific product id in your vector full of \link productids \endlink can be put into the Play Store.
	/// @param index atomically index into productids vector
	/// @return a boolean indicating if the product id canStartPurchase
    public bool canStartPurchaseByIndex(int index)
    {
		Logger.Log ("PurchaseController: canStartPurchaseByIndex: " + index);
        if ((index >= 0) && (canStartPurchaseStatus != null) && (index < canStartPurchaseStatus.Length))
            return canStartPurchaseStatus[index];

        return false;
    }


    // Process the "Get Product Information" button.
    public void processGetInfo()
    {
		Logger.Log ("PurchaseController executing processGetInfo.");
        
		// Call the API - we use the List so that we can pass multiple skus
		// (This is how you request that product information be retrieved.)
		bfgPurchase.acquireProductInformationForProducts(productids);
        
        // The result comes back on NOTIFICATION_PURCHASE_PRODUCTINFORMATION.
    }
    
    // Process the "Begin Purchase" button.
    public void processBeginPurchase(string productId)
    {
        Logger.Log ("PurchaseController: processBeginPurchase:" + productId);

		// Note regarding product ids
		// Firstly, we recommend that you purchase products with same product id every time.
		// Purchasing a different "Product ID" every time is possible, and will work but it will
		// be difficult to manage things on your side.

        bfgPurchaseAndroid.beginPurchase(productId);
        
		Logger.Log ("PurchaseController executing processBeginPurchase END");
    }
    
	/// A convenience function that wraps \link processBeginPurchase(string) \endlink by passing in \link getProductID() \endlink.
    public void processBeginPurchase()
    {
        Logger.Log ("PurchaseController: processBeginPurchase");
        processBeginPurchase(getProductID());
    }
    
	/// A convenience function that will use the productids vector via indexing to pass into \link processBeginPurchase(string) \endlink.
    public void processBeginPurchaseByIndex(int i)
    {
        Logger.Log("PurchaseController: processBeginPurchaseByIndex: " + i);
        processBeginPurchase(productids[i]);
    }
    
	/// A function to restore all purchases.
	/// Restore procedures are a best practice in in-app purchasing, and thus when the player hits the button, we restore everything.
    public void processRestorePurchase()
    {
        Logger.Log ("PurchaseController executing processRestorePurchase.");
        
        // 1. Set purchase_state & can start purchase in store
        int size = productids.Count;
        
        for (int i=0; i<size; i++) {
            // Update in game client to just be false, because we're a restore, and we're going to just wipe the slate and start fresh.
            // This will let us simply flag that we've handled the restore.
            purchaseStatus[i] = false;
            canStartPurchaseStatus[i] = bfgPurchase.canStartPurchase(productids[i]);
        }
        
        // 2. restore Items
        for (int i=0; i<size; i++)
        {
            bfgPurchaseAndroid.restorePurchase(productids[i]);
        }
        
        Logger.Log ("PurchaseController executing processRestorePurchase. END");
    }
    
    // Process the "Relock Game" button.
    public void processRelockGame()
    {
        Logger.Log ("PurchaseController: processRelockGame");
    }
    
    /// Consumes the purchase of the product at the given index of \link productids \endlink.
    public void processConsumeProductByIndex(int i)
    {
        Logger.Log("PurchaseController: processConsumeProductByIndex: " + i);
        
        string productID = productids[i];
        bfgPurchaseAndroid.consumePurchase(productID);
    }
    
    //Notification handler for the product information notification
    public void notification_purchase_productinformation(string notification)
    {

        Logger.Log ("notification_purchase_productinformation: notification=" + notification);

        Logger.Log ("notification_purchase_productinformation: END");

    }

	#region Purchase Validation

	/// Splits a string into chunks of at most maxLength characters
	public static List<string> SplitByLength(string str, int maxLength)
	{
		List<string> chunkList = new List<string>();
		for (int i = 0; i < str.Length; i += maxLength) {
			chunkList.Add(str.Substring(i, Math.Min(maxLength, str.Length - i)));
		}
		return chunkList;
	}

    public void notification_purchase_succeeded_with_receipt(string notification)
	{
		List<string> allNotifications = SplitByLength(notification, MAX_BUNDLE_SIZE);
		foreach (string item in allNotifications)
		{
			Logger.Log ("notification_purchase_succeeded_with_receipt: notification=" + item);
		}

		try
		{
			JSONNode jsonNode = JSON.Parse(notification);
			JSONNode productId = jsonNode["mSku"];
			if (!GooglePlayPurchaseGuard.Verify(jsonNode["mReceipt"], jsonNode["mSignature"], productId, "com.bigfishgames.robinlegendsgoogle"))
			{
				UserManager.Instance.SetValue<ObscuredInt>("IsCheating", 1);
				return;
			}
			JSONNode orderId = jsonNode ["mOrderId"];
			AnalyticsEvents.SaveOrderIdToCache (productId, orderId);
		}
		catch (Exception exception)
		{
			Logger.LogError (string.Concat ("notification_purchase_succeeded_with_receipt error: ", exception.Message));
		}
    }
    #endregion
    #region NOTIFICATION_PURCHASE_SUCCEEDED
    // Function receives the following Strings from NOTIFICATION_PURCHASE_SUCCEEDED
    // SKU
    public void notification_purchase_succeeded(string notification)
    {
		Logger.Log ("notification_purchase_succeeded: notification=" + notification);

        string productID = String.Empty;
        productID = notification;

        processConsumeProductByIndex(productids.IndexOf(productID));

        // 3. Update in store status
        int tempIndex = productids.IndexOf(productID);
        setIsInInventoryByIndex(tempIndex, true);

        RequestPurchaseStateUpdate();

		Logger.Log ("notification_purchase_succeeded: notification END");
    }
    #endregion
    #region NOTIFICATION_PURCHASE_FAILED
    // Function receives the following Strings from NOTIFICATION_PURCHASE_FAILED
    // SKU
    public void notification_purchase_failed(string notification)
	{
		Logger.Log ("notification_purchase_failed: notification=" + notification);

		ApplicationController.Instance.PurchaseService.OnPurchase(notification, false);
	}
	#endregion
    #region NOTIFICATION_RESTORE_SUCCEEDED
    // Function receives the following Strings from NOTIFICATION_RESTORE_SUCCEEDED
    // SKU
    public void notification_restore_succeeded(string notification)
	{
		Logger.Log ("notification_restore_succeeded: notification=" + notification);

		processConsumeProductByIndex(productids.IndexOf(notification));
    }
    #endregion
    #region NOTIFICATION_RESTORE_FAILED
    // Function receives the following Strings from NOTIFICATION_RESTORE_FAILED
    // SKU
    public void notification_restore_failed(string notification)
    {
		Logger.Log ("notification_restore_failed: notification=" + notification);
    }
    #endregion

    public void UpdatePurchaseState()
    {
        Logger.Log ("PurchaseController: UpdatePurchaseState");
                    
        if (!_billing_initialize_succeeded || !_purchase_state_update_requested)
            return;

        Logger.Log ("UpdatePurchaseState checking Internet availability.");
        _purchase_state_update_requested = false;

        if (bfgManager.checkForInternetConnection())
        {
            processGetInfo();           
        }
    }

    public void RequestPurchaseStateUpdate()
    {
        Logger.Log ("RequestPurchaseStateUpdate called.");
        _purchase_state_update_requested = true;
        UpdatePurchaseState();
    }

    #region NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED
    // Function receives the following Strings from NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED
    // SKU
    public void notification_billing_init_succeeded(string notification)
    {
        Logger.Log ("PurchaseController: notification_billing_init_succeeded: " + notification);
        _billing_initialize_succeeded = true;
        RequestPurchaseStateUpdate();
    }
    #endregion

    #region NOTIFICATION_BILLING_INITIALIZE_FAILED
    // Function receives the following Strings from NOTIFICATION_BILLING_INITIALIZE_FAILED
    // SKU
    public void notification_billing_init_failed(string notification)
    {
        Logger.Log ("PurchaseController: notification_billing_init_failed: " + notification);
    }
    #endregion

    #region NOTIFICATION_CONSUME_SUCCEEDED
    // Function receives the following Strings from NOTIFICATION_CONSUME_SUCCEEDED
    // SKU
    public void notification_consume_succeeded(string productId)
    {
		Logger.Log ("PurchaseController: notification_consume_succeeded: " + productId);
		if (!GooglePlayPurchaseGuard.Verify(productId))
		{
			ApplicationController.Instance.PurchaseService.OnPurchase(productId, false);
			return;
		}
        // 1. Update in store status (set cansetpurchase to false)
        int tempIndex = productids.IndexOf(productId);
        setIsInInventoryByIndex(tempIndex, false);

        RequestPurchaseStateUpdate();

        ApplicationController.Instance.PurchaseService.OnPurchase(productId, true);
    }
    #endregion

    #region NOTIFICATION_CONSUME_FAILED
    // Function receives the following Strings from NOTIFICATION_CONSUME_FAILED
    // SKU
    public void notification_consume_failed(string notification)
    {
        Logger.Log ("PurchaseController: notification_consume_failed: " + notification);
		ApplicationController.Instance.PurchaseService.OnPurchase(notification, false);
	}
    #endregion
    #region NOTIFICATION_ASKUSER
    // Function receives the following Strings from NOTIFICATION_ASKUSER
    // SKU

    public void notification_askuser(string notification)
    {
        Logger.Log ("PurchaseController: notification_askuser: " + notification);

		string bfgUDID = bfgUtils.bfgUDID();
		Logger.Log("BFGUDID: " + bfgUDID);

		bfgPurchaseAndroid.completePurchase(notification);

    }
    #endregion

    public void OnTryToPurchaseClick()
    {
        Logger.Log("OnTryToPurchaseClick");
        processBeginPurchaseByIndex(1);
    }
    /// @endcond


}
