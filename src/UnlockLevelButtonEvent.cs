/*
 * Event payload carrying the id of one level as a string.
 */
using Game.Analytics;
using UnityEngine;

public class UnlockLevelButtonEvent : GameEvent
{
    public string LevelId;
}
