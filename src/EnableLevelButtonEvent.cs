/*
 * Event payload holding a single enabled-or-disabled flag, derived from GameEvent.
 */
using Game.Analytics;
using UnityEngine;

public class EnableLevelButtonEvent : GameEvent
{
    public bool isEnabled;
}
