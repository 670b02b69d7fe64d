/*
 * Mission.CurrentValue's setter raises this payload with the new counter and IsEnabled flag.
 */
using UnityEngine;

public class MissionUpdatedEvent : GameEvent {
    public string MissionName;
    public int CurrentValue;
    public bool IsEnabled;
}
