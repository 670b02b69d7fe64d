/// <summary>
/// Game event describing one move: six flags, all false by default, plus the placed piece's type
/// and soul.
/// </summary>
public class MoveMadeEvent : GameEvent
{
    public MoveMadeEvent() { }

    public bool PiecePlacedFromLevitation = false;

    public bool LevitationStarted = false;

    public bool OpenChest = false;

    public bool UnlockChest = false;

    public bool HelipadTake = false;

    public bool IsMatch = false;

    public PieceType PlacedPieceType;

    public PieceSoul PlacedPieceSoul;
}
