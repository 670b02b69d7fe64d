/*
 * Describes a piece that was built, either at a board cell or at a free world position. The two
 * constructors fill separate fields: the cell form sets Point and the drag source, and the
 * position form sets CustomSpawnPosition. The other nullable stays null, so listeners can tell
 * which case applies.
 */
using UnityEngine;

public class PieceBuildedEvent : GameEvent
{
    public PieceDragSource PieceDragSource;
	public PieceType PieceType { get; private set; }
    public CellPoint? Point { get; private set; }
    public int MatchStep { get; private set; }
    public Vector3? CustomSpawnPosition { get; private set; }
    public PieceSoul PieceSoul;

    public PieceBuildedEvent(PieceType pieceType, PieceSoul pieceSoul, PieceDragSource pieceDragSource, CellPoint point, int matchStep)
    {
        this.Point = point;
        this.MatchStep = matchStep;
        this.PieceType = pieceType;
        this.PieceDragSource = pieceDragSource;
        this.PieceSoul = pieceSoul;
    }

    public PieceBuildedEvent(PieceType pieceType, PieceSoul pieceSoul, Vector3 spawnPosition, int matchStep = 0)
    {
        // Point stays null and PieceDragSource keeps its default in this form.
        this.CustomSpawnPosition = spawnPosition;
        this.MatchStep = matchStep;
        this.PieceType = pieceType;
        this.PieceSoul = pieceSoul;
    }
}
