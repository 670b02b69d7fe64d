/*
 * Payload classes for shop and bottom panel events. Each one carries one flag or action, except
 * ResetShopIndicatorEvent, which carries nothing.
 */
using UnityEngine;

public class ToggleShopButtonEvent : GameEvent
{
	public bool Enabled;
}

public class ToggleBottomPanelEvent : GameEvent
{
	public bool Enabled;
}

public class ResetShopIndicatorEvent : GameEvent
{
	
}

public class ToggleShopScrollEvent : GameEvent
{
	public bool IsEnabled;
}

public class ToggleShopCloseButtonEvent : GameEvent
{
	public bool IsEnabled;
}

public class ShopAnimationActionEvent : GameEvent
{
	public ShopAnimationAction Action;
}
