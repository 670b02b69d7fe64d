// Stands in for the Big Fish SDK's bfgPurchaseAndroid: in-app billing through Google Play. There is no
// store here, so billing answers unpaid: every purchase posts NOTIFICATION_PURCHASE_FAILED (sku) and every
// restore NOTIFICATION_RESTORE_FAILED (sku), from the main thread in a later frame. The service itself
// starts (NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED) and knows no product information (productInformation
// gives null).
// Only a test may set TestAnswerPaid: then a purchase answers paid as the store would, posting
// NOTIFICATION_PURCHASE_SUCCEEDED_WITH_RECEIPT (an unsigned receipt) and NOTIFICATION_PURCHASE_SUCCEEDED,
// and the bought sku can be consumed once (NOTIFICATION_PURCHASE_CONSUMPTION_SUCCEEDED; else _FAILED).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public static class bfgPurchaseAndroid
{
    private static readonly List<string> s_unconsumed = new List<string>();
    private static bool s_serviceStarted;
    private static int s_lastOrder;
    private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Stand-in only, for tests: makes purchases answer paid. Nothing in the game sets it.</summary>
    public static bool TestAnswerPaid { get; set; }

    internal static bool ServiceStarted
    {
        get { return s_serviceStarted; }
    }

    /// <summary>Skus bought and not consumed yet.</summary>
    internal static List<string> Unconsumed
    {
        get { return s_unconsumed; }
    }

    public static void setupService()
    {
        Debug.Log("bfgPurchaseAndroid: setupService");
    }

    public static void startUsingService()
    {
        Debug.Log("bfgPurchaseAndroid: startUsingService");
        s_serviceStarted = true;
        NotificationCenter.Instance.PostLater("NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED", string.Empty);
    }

    public static void resumeUsingService()
    {
        Debug.Log("bfgPurchaseAndroid: resumeUsingService");
        s_serviceStarted = true;
    }

    public static void cleanupService()
    {
        Debug.Log("bfgPurchaseAndroid: cleanupService");
        s_serviceStarted = false;
    }

    /// <summary>The store's information on sku (e.g. "price"); null, as there is no store.</summary>
    public static Dictionary<string, string> productInformation(string sku)
    {
        return null;
    }

    public static void beginPurchase(string sku)
    {
        Debug.Log("bfgPurchaseAndroid: beginPurchase " + sku + (TestAnswerPaid ? " (test: paid)" : " (unpaid)"));
        if (!TestAnswerPaid || !s_serviceStarted)
        {
            NotificationCenter.Instance.PostLater("NOTIFICATION_PURCHASE_FAILED", sku);
            return;
        }

        string orderId = "STANDIN." + (++s_lastOrder);
        string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "orderId", orderId },
            { "productId", sku },
            { "purchaseTime", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
            { "purchaseState", 0 },
        }, s_json);
        string receipt = JsonSerializer.Serialize(new Dictionary<string, string>
        {
            { "mSku", sku },
            { "mReceipt", purchase },
            { "mSignature", string.Empty },
            { "mOrderId", orderId },
        }, s_json);
        s_unconsumed.Add(sku);
        NotificationCenter.Instance.PostLater("NOTIFICATION_PURCHASE_SUCCEEDED_WITH_RECEIPT", receipt);
        NotificationCenter.Instance.PostLater("NOTIFICATION_PURCHASE_SUCCEEDED", sku);
    }

    /// <summary>Nothing bought is kept by the store (every product is consumed), so a restore fails.</summary>
    public static void restorePurchase(string sku)
    {
        Debug.Log("bfgPurchaseAndroid: restorePurchase " + sku);
        NotificationCenter.Instance.PostLater("NOTIFICATION_RESTORE_FAILED", sku);
    }

    public static void consumePurchase(string sku)
    {
        bool owned = s_unconsumed.Remove(sku);
        Debug.Log("bfgPurchaseAndroid: consumePurchase " + sku + (owned ? string.Empty : " (not owned)"));
        NotificationCenter.Instance.PostLater(owned ? "NOTIFICATION_PURCHASE_CONSUMPTION_SUCCEEDED" : "NOTIFICATION_PURCHASE_CONSUMPTION_FAILED", sku);
    }

    /// <summary>Answers NOTIFICATION_PURCHASE_ASKUSER, which this stand-in never posts.</summary>
    public static void completePurchase(string notification)
    {
        Debug.Log("bfgPurchaseAndroid: completePurchase " + notification);
    }
}
