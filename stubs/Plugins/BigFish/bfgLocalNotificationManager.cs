// Stands in for the Big Fish SDK's bfgLocalNotificationManager: reminders the OS shows later. Nothing is
// shown here; the schedule is kept (readable back through Scheduled) until cancelled.
using System.Collections.Generic;
using UnityEngine;

public static class bfgLocalNotificationManager
{
    /// <summary>One scheduled notification as scheduleNotification received it.</summary>
    public class ScheduledNotification
    {
        public long Id;
        public string Title;
        public string Message;
        public int IconResourceId;
        /// <summary>When it fires, in milliseconds since 1970-01-01 UTC.</summary>
        public long FireTimeMs;
        /// <summary>The SDK call's last flag, as given.</summary>
        public bool Flag;
    }

    private static readonly List<ScheduledNotification> s_scheduled = new List<ScheduledNotification>();
    private static long s_lastId;

    /// <summary>The notifications scheduled and not cancelled, in order of scheduling.</summary>
    public static IReadOnlyList<ScheduledNotification> Scheduled
    {
        get { return s_scheduled; }
    }

    /// <summary>Schedules a notification and returns its id (ids start at 1 and are never reused).</summary>
    public static long scheduleNotification(string title, string message, int iconResourceId, long fireTimeMs, bool flag)
    {
        var item = new ScheduledNotification
        {
            Id = ++s_lastId,
            Title = title,
            Message = message,
            IconResourceId = iconResourceId,
            FireTimeMs = fireTimeMs,
            Flag = flag,
        };
        s_scheduled.Add(item);
        Debug.Log("bfgLocalNotificationManager: scheduled #" + item.Id + " at " + fireTimeMs + ": " + title);
        return item.Id;
    }

    public static void cancelNotification(long id)
    {
        int removed = s_scheduled.RemoveAll(n => n.Id == id);
        Debug.Log("bfgLocalNotificationManager: cancel #" + id + (removed > 0 ? string.Empty : " (not scheduled)"));
    }
}
