/*
 * Event data naming a level and stage, its award prices, a custom icon string and a visibility
 * flag.
 */
using System.Collections.Generic;
using Game.Analytics;
using UnityEngine;

public class ToggleLevelAwardBubbleEvent : GameEvent
{
    public string Level;
    public int Stage;
    public List<Price> Award;    
    public string CustomIcon;
    public bool IsEnabled;
}
