/// <summary>
/// Game event carrying a piece type and an availability flag.
/// </summary>
public class ShopItemAvailabilityChangedEvent : GameEvent
{
	public PieceType PieceType;
	public bool IsAvailable;
}
