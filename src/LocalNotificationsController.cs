/*
 * Schedules and cancels Android local notifications through bfgLocalNotificationManager. It keeps
 * every scheduled id in user config as one string joined by underscores, so UnscheduleAll can
 * later cancel them all and reset the list. Schedule converts the target time to milliseconds
 * since the Unix epoch. It aborts without scheduling when the native icon lookup gives no positive
 * id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public static class LocalNotificationsController
{
    private const string SCHEDULE_KEY = "scheduleKey";
    private const string SEPARATOR = "_";

    public static void UnscheduleAll()
    {
        // With nothing saved, the empty string splits into one empty entry, which fails to parse
        // and is skipped.
        var notifiesIds = Config.UserManager.Instance.GetValue<string>(SCHEDULE_KEY, string.Empty).Split(SEPARATOR.ToCharArray());
        foreach (var notifyId in notifiesIds)
        {
            long id;
            if (!long.TryParse(notifyId, out id))
            {
                continue;
            }
            bfgLocalNotificationManager.cancelNotification(id);
        }
        
        // Cleared after cancelling, so ids appended later by SaveId start a fresh list.
        Config.UserManager.Instance.SetValue(SCHEDULE_KEY, string.Empty);
    }

    public static void Schedule(string title, string message, DateTime when)
    {
		var epoch = new DateTime (1970, 1, 1, 0, 0, 0,DateTimeKind.Utc);
        // "when" is a local time (DateTime.Now) unless its Kind says UTC, so it is made UTC before the
        // subtraction.
        var ticks = Convert.ToInt64((when.ToUniversalTime() - epoch).TotalMilliseconds);
        Logger.LogFormat("Schedule notification at {0} ({1}), title: {2}, message: {3}", when, ticks, title, message);
        var iconId = GetIconId();
        if (iconId <= 0)
        {
            Logger.LogError("Can't find notification icon. IconId = " + iconId);
            return;
        }
        
        SaveId(bfgLocalNotificationManager.scheduleNotification(title, message, iconId, ticks, true));
    }

    public static void ComeBack()
    {
        // Days 1, 3, 5 and 15 each produce one notification, with its title and message looked up
        // from keys ending in that day number.
        var days = new List<int>{1, 3, 5, 15};
        foreach (var day in days)
        {
            Schedule(Localizator.Instance.Get("schedule.comeBack.day_" + day + ".title"), Localizator.Instance.Get("schedule.comeBack.day_" + day + ".message"), DateTime.Now.AddDays(day));
        }
    }

    public static void ResetIconBadge()
    {
    }

    private static void SaveId(long id)
    {
        var total = Config.UserManager.Instance.GetValue<string>(SCHEDULE_KEY, string.Empty);
        // The separator goes in only when ids are already stored: saving 12 to an empty value
        // gives "12", and then saving 34 gives "12_34".
        Config.UserManager.Instance.SetValue(SCHEDULE_KEY, total + (string.IsNullOrEmpty(total) ? string.Empty : SEPARATOR) + id);
    }

    private static int GetIconId()
    {
        int resId;
        // Reads the icon resource id from a native Android helper class; Schedule treats any value
        // of zero or below as not found.
        using (var resHelper = new AndroidJavaClass("sellevo.core.common.ResourcesHelper"))
        {
            resId = resHelper.CallStatic<int>("GetNotificationIcon");
        }
        return resId;
    }
}
