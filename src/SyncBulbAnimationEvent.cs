/*
 * Event type with no fields; its type alone carries the meaning.
 */
using Game.Analytics;
using UnityEngine;

public class SyncBulbAnimationEvent : GameEvent
{
}
