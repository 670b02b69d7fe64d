/// <summary>
/// Six deselect reasons; Unknown is zero and the default.
/// </summary>
public enum PieceDeselectReason
{
    Unknown,
    Custom,
    MovePiece,
    AnotherRegionSelected,
    Clean,
    DeselectAll
}
