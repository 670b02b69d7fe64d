/// <summary>
/// One walking piece's move in a step: which piece went from which cell to which.
/// </summary>
public class WalkDef
{
    public PieceType PieceType;
    public CellPoint From;
    public CellPoint To;
}
