// Stands in for the Big Fish SDK's bfgPurchase: the platform-neutral purchase calls, over the same
// store-less billing as bfgPurchaseAndroid. Product information cannot be had (no store), so the request
// is only logged; a purchase can start while the billing service runs.
using System.Collections.Generic;
using UnityEngine;

public static class bfgPurchase
{
    public static void acquireProductInformationForProducts(List<string> skus)
    {
        Debug.Log("bfgPurchase: acquireProductInformationForProducts (" + (skus != null ? skus.Count : 0) + " skus): no store, no information");
    }

    public static bool canStartPurchase(string sku)
    {
        return bfgPurchaseAndroid.ServiceStarted;
    }

    /// <summary>Sets skus to the purchases bought and not yet consumed, comma-separated.</summary>
    public static void deliverablePurchases(ref string skus)
    {
        skus = string.Join(",", bfgPurchaseAndroid.Unconsumed);
    }
}
