// Stands in for the Big Fish SDK's bfgManager: the SDK's general services. The internet check answers true;
// branding (the Big Fish splash) completes at once and posts BFGBRANDING_NOTIFICATION_COMPLETED in a later
// frame; the web pages (privacy, terms, support, more games) are only logged, as there is no browser.
using UnityEngine;

public static class bfgManager
{
    public static bool checkForInternetConnection()
    {
        return true;
    }

    public static void setParentViewController()
    {
    }

    public static void startBranding()
    {
        Debug.Log("bfgManager: startBranding");
        NotificationCenter.Instance.PostLater("BFGBRANDING_NOTIFICATION_COMPLETED", string.Empty);
    }

    public static void showPrivacy()
    {
        Debug.Log("bfgManager: showPrivacy");
    }

    public static void showTerms()
    {
        Debug.Log("bfgManager: showTerms");
    }

    public static void showSupport()
    {
        Debug.Log("bfgManager: showSupport");
    }

    public static void showMoreGames()
    {
        Debug.Log("bfgManager: showMoreGames");
    }
}
