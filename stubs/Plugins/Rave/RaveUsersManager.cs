// Stands in for the Rave SDK's RaveUsersManager: the current user and who wants to hear of its changes.
// The user comes from RaveSocial's session: none before RaveSocial.Initialize, then a guest, after a log-in
// the local player, after a log-out a new guest. Each change calls every observer's UserChanged with the
// names of the fields that changed.
using System.Collections.Generic;
using UnityEngine;

public static class RaveUsersManager
{
    private static readonly List<RaveCurrentUserObserver> s_observers = new List<RaveCurrentUserObserver>();
    private static RaveUser s_current;

    public static RaveUser Current
    {
        get { return s_current; }
    }

    public static void AddCurrentUserObserver(RaveCurrentUserObserver observer)
    {
        if (observer != null && !s_observers.Contains(observer))
        {
            s_observers.Add(observer);
        }
    }

    public static void RemoveCurrentUserObserver(RaveCurrentUserObserver observer)
    {
        s_observers.Remove(observer);
    }

    /// <summary>Fetches the current user again: the local session is the only source, so it succeeds.</summary>
    public static void UpdateCurrent(RaveCompletionCallback callback)
    {
        Host.RunOnMainThread(() =>
        {
            if (callback != null)
            {
                callback(RaveSocial.IsInitialized ? null : "Rave is not initialized");
            }
        });
    }

    internal static void ClearObservers()
    {
        s_observers.Clear();
    }

    internal static void SetCurrent(RaveUser user, bool notify)
    {
        List<string> changes = Differences(s_current, user);
        s_current = user;
        if (!notify || changes.Count == 0)
        {
            return;
        }
        foreach (RaveCurrentUserObserver observer in s_observers.ToArray())
        {
            observer.UserChanged(new List<string>(changes));
        }
    }

    private static List<string> Differences(RaveUser a, RaveUser b)
    {
        var changes = new List<string>();
        a = a ?? new RaveUser();
        b = b ?? new RaveUser();
        AddIfChanged(changes, "isGuest", a.isGuest.ToString(), b.isGuest.ToString());
        AddIfChanged(changes, "displayName", a.displayName, b.displayName);
        AddIfChanged(changes, "realName", a.realName, b.realName);
        AddIfChanged(changes, "username", a.username, b.username);
        AddIfChanged(changes, "email", a.email, b.email);
        AddIfChanged(changes, "birthdate", a.birthdate, b.birthdate);
        AddIfChanged(changes, "raveId", a.raveId, b.raveId);
        AddIfChanged(changes, "facebookId", a.facebookId, b.facebookId);
        AddIfChanged(changes, "googlePlusId", a.googlePlusId, b.googlePlusId);
        AddIfChanged(changes, "thirdPartyId", a.thirdPartyId, b.thirdPartyId);
        AddIfChanged(changes, "gender", a.gender, b.gender);
        AddIfChanged(changes, "pictureURL", a.pictureURL, b.pictureURL);
        return changes;
    }

    private static void AddIfChanged(List<string> changes, string field, string before, string after)
    {
        if (before != after)
        {
            changes.Add(field);
        }
    }
}
