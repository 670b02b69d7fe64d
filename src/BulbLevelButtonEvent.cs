/*
 * Event data naming a level and stage, with map-scroll and bulb-cancel flags.
 */
using DG.Tweening;
using Sellevo.Core;
using Sellevo.Core.Configuration;
using UnityEngine;

public class BulbLevelButtonEvent : GameEvent
{
    public string Level;
    public int Stage;
    public bool ScrollMapToLevel;
    public bool CancelBulb;
    public bool AnimatedScroll;
}
