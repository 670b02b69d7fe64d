/// <summary>
/// Turns the inventory slot of a booster currency on or off.
/// </summary>
public class ToggleInventoryForPieceEvent : GameEvent
{
    public CurrencyType Type;
    public bool Enabled;
    public bool Animated;
}
