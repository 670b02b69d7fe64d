/*
 * Declares the game events that link the special building scripts through EventDispatcher; each
 * carries data only.
 */
using UnityEngine.Events;

public class StartFireworksAndRebuildEvent : GameEvent
{
   /// <summary>
   /// SpecialBuildingElement puts its finish step here; the element reappears and starts its During
   /// animation only when a handler invokes it.
   /// </summary>
   public UnityAction CloseCallback;
   public BuildingElementEnum BuildingItem;
   public SpecialBuildingType BuildingType;
}

    // The event calls the calculation of how much to level each item
public class LevelUpSpecialBuildingEvent : GameEvent
{
   public SpecialBuildingController BuildingController;
   public SpecialBuildingType BuildingTypeLevelUp;
}

/// <summary>
/// Raised by SpecialBuildingElementPanel when enough resource is held; SpecialBuildingUI takes the
/// building type and fades itself in.
/// </summary>
public class SpeacialBuildingUIEvent : GameEvent
{
   public SpecialBuildingType BuildingTypeLevelUp;
}

public class RainbowStartEvent : GameEvent
{
}

public class SpecialBuildingCollectResourceEvent : GameEvent
{
   public SpecialBuildingType Building;
   /// <summary>
   /// Element defaults to None and ForceCollect to false; SpecialBuildingElement raises this event
   /// setting only Building.
   /// </summary>
   public BuildingElementEnum Element = BuildingElementEnum.None;
   public bool ForceCollect = false;
}

public class SpecialBuildingCollectResource2Event : GameEvent
{
    public CollectResourceDef CollectDef;
}

public class SpecialBuildingCollectResourceOneEvent : GameEvent
{
   public SpecialBuildingType Building;
   public BuildingElementEnum Element;
}

public class SpecialBuildingMakeScreenshotEvent : GameEvent
{
}

public class SpecialBuildingMakingScreenshot : GameEvent
{
   public SpecialBuildingType Building;
   public SpecialScreenshot ScreenshotState;
   public UnityEngine.GameObject BuildingObject;
}

// When the final element of the building is rebuilt, remains of the element of the next level are created
public class SpecialBuildingCreateClearedRuins : GameEvent
{
   public SpecialBuildingType Building;
}

public class ShopNeedCoins : GameEvent
{
}

public class ShopButtonUnlock : GameEvent { }


#region New panel
public class SheriffButtonLock : GameEvent
{
    public bool IsLock;
}
#endregion

public class SpecialBuildingUIEnableEvent : GameEvent
{
   /// <summary>
   /// True fades SpecialBuildingUI in and activates its parent; false fades it out and deactivates
   /// the parent.
   /// </summary>
   public bool isEnable;
}
