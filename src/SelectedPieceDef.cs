/// <summary>
/// The piece a region has selected for a tap placement, with its drag source and region tag.
/// </summary>
public class SelectedPieceDef
{
    public Piece Piece;
    public PieceDragSource Source;
    public int Tag;
}
