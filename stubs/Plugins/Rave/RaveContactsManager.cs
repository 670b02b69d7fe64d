// Stands in for the Rave SDK's RaveContactsManager: the player's contacts (friends on the linked social
// services). There are no linked services here, so the list starts empty (a test may add to All) and an
// update succeeds in a later frame without changing it.
using System.Collections.Generic;
using UnityEngine;

public static class RaveContactsManager
{
    private static readonly List<RaveContact> s_all = new List<RaveContact>();

    public static List<RaveContact> All
    {
        get { return s_all; }
    }

    public static void UpdateAll(RaveCompletionCallback callback)
    {
        Host.RunOnMainThread(() =>
        {
            if (callback != null)
            {
                callback(null);
            }
        });
    }
}
