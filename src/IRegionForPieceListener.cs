/*
 * Data-only event payloads raised and received through the game's event dispatcher. They
 * coordinate pressing, dragging, selecting, deselecting and tap-moving pieces between board
 * regions such as the inventory. Handlers read the public fields directly, so the sender must fill
 * them before raising. Only PieceSelectedEvent sets its fields through a constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiecePressEvent : GameEvent
{
    public CellPoint Point;
}

public class PieceReleaseEvent : GameEvent
{
    public CellPoint Point;
}

public class PieceDragDropEvent : GameEvent
{
    public Piece Piece;
    public PieceDragSourceDef Source;
}

public class PieceDragCancelEvent : GameEvent
{
    public PieceDragSource Source;
}

public class PieceDragStartEvent : GameEvent
{
    public Piece piece;
    public PieceDragSource source;
}

public class PieceDragMoveEvent : GameEvent
{
    public Piece Piece;
    public PieceDragSource Source;
}

public class SelectPieceInRegionEvent : GameEvent
{
    public PieceDragSource Source;
    public int Tag;
}

public class PieceSelectedEvent : GameEvent
{
    public Piece Piece;
    public PieceDragSource Source;
    public int Tag;
    
    public PieceSelectedEvent(Piece piece, PieceDragSource source, int tag)
    {
        Piece = piece;
        Source = source;
        Tag = tag;
    }
}

public class DeselectAllPiecesEvent : GameEvent
{
    public PieceDeselectReason Reason;
}

public class PieceDeselectedEvent : GameEvent
{
    public PieceDragSource Source;
    public int Tag;
    public PieceDeselectReason Reason;
}

public class TapGameBoardWhenPieceSelectedEvent : GameEvent
{
    public Piece Piece;
    public PieceDragSourceDef Source;
    /// <summary>
    /// Nullable: the tap may carry no cell point, so handlers must check HasValue before using it.
    /// </summary>
    public CellPoint? Point;
}

public class ToggleRegionsForPieceEvent : GameEvent
{
    public bool Enabled;
	/// <summary>
	/// Set of region sources the toggle applies to; being a set, a source listed twice counts once.
	/// </summary>
	public HashSet<PieceDragSource> Sources;
    public bool Animated;
}

public class RegionForPieceUpdatePiecePositionEvent : GameEvent { }

public class MoveSelectedPieceToPositionEvent : GameEvent
{
    public Vector2 Position;
    public float Dt;
    public PieceDragSourceDef Source;
}
