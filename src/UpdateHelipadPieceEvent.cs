/// <summary>
/// Sets the helipad slot's piece (pieceToSet; None empties it) for the slot with Tag.
/// </summary>
public class UpdateHelipadPieceEvent : GameEvent
{
    public int Tag;
    public PieceType pieceToSet;
}
