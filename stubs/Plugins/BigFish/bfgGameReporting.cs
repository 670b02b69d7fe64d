// Stands in for the Big Fish SDK's bfgGameReporting: analytics. logCustomEvent keeps each event it is sent
// (readable back through LoggedEvents, in order) and logs it; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public static class bfgGameReporting
{
    /// <summary>One event as logCustomEvent received it.</summary>
    public class CustomEvent
    {
        public string Name;
        public long Value;
        public long Level;
        public string Details1;
        public string Details2;
        public string Details3;
        public Dictionary<string, string> AdditionalDetails;
    }

    private static readonly List<CustomEvent> s_events = new List<CustomEvent>();

    /// <summary>The events sent so far, oldest first.</summary>
    public static IReadOnlyList<CustomEvent> LoggedEvents
    {
        get { return s_events; }
    }

    public static void ClearLoggedEvents()
    {
        s_events.Clear();
    }

    public static void logCustomEvent(string name, long value, long level, string details1, string details2, string details3, Dictionary<string, string> additionalDetails)
    {
        var item = new CustomEvent
        {
            Name = name,
            Value = value,
            Level = level,
            Details1 = details1,
            Details2 = details2,
            Details3 = details3,
            AdditionalDetails = additionalDetails != null ? new Dictionary<string, string>(additionalDetails) : null,
        };
        s_events.Add(item);

        var text = new System.Text.StringBuilder();
        text.AppendFormat("bfgGameReporting: {0} value={1} level={2} d1={3} d2={4} d3={5}", name, value, level, details1, details2, details3);
        if (additionalDetails != null)
        {
            foreach (KeyValuePair<string, string> pair in additionalDetails)
            {
                text.AppendFormat(" {0}={1}", pair.Key, pair.Value);
            }
        }
        Debug.Log(text.ToString());
    }
}
