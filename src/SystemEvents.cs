/*
 * Plain event payload classes, all deriving from GameEvent: whoever raises an event fills the
 * public fields and listeners read them. The only logic is default values, set by one field
 * initializer and one constructor.
 */
using System.Collections.Generic;
using Sellevo.Core;

//////////////////////////////////////////////////////////
public class CleanStorageEvent : GameEvent
{}

//////////////////////////////////////////////////////////
public class HighlightLevelTargetEvent : GameEvent
{
    public MissionName MissionName;
    public object MissionItem;
    public bool IsAlreadyCompleted;
    public int Amount;
}

//////////////////////////////////////////////////////////
public class LevelCompletedEvent : GameEvent
{}

//////////////////////////////////////////////////////////
public class LevelCompletedShowBoberEvent : GameEvent
{
    public List<Price> Rewards;
}

//////////////////////////////////////////////////////////
public class LevelCompletedShowDialogEvent : GameEvent
{
    /// <summary>
    /// GameButtonChecker hides its objects when this event arrives, without reading Rewards.
    /// </summary>
    public List<Price> Rewards;
}

//////////////////////////////////////////////////////////
public class LevelFailedEvent : GameEvent
{
    public GameOverReason Reason;
}

//////////////////////////////////////////////////////////
public class MovesPurchasedEvent : GameEvent
{
    public int Amount;
}

//////////////////////////////////////////////////////////
public class ResetDragSourcesEvent : GameEvent
{
    public PieceDragSource source;
}

//////////////////////////////////////////////////////////
public class ScoreEarnedEvent : GameEvent
{
    public int amount;
}

//////////////////////////////////////////////////////////
public class SetNewPieceEvent : GameEvent
{
    /// <summary>
    /// Defaults to Free for a plain new-piece request; UpdateRespawnPieceEvent overrides this
    /// default.
    /// </summary>
    public PieceType PieceType = PieceType.Free;
    public bool PreserveQueue;
}

//////////////////////////////////////////////////////////
public class UndoMoveEvent : GameEvent
{}

//////////////////////////////////////////////////////////
public class SaveUndoMovePointEvent : GameEvent
{
	
}

//////////////////////////////////////////////////////////
public class UpdateItemShopEvent : GameEvent
{
    public PieceType PieceType;
}

//////////////////////////////////////////////////////////
public class UpdateRespawnPieceEvent : SetNewPieceEvent
{
    /// <summary>
    /// Carries a grid snapshot along with the piece request: piece types, cell modifiers and souls
    /// keyed by object.
    /// </summary>
    public PieceType[,] Matrix;
    public CellModifierType[,] ModifiersMatrix;
    public Dictionary<object, PieceSoul> Souls;
    public bool IsHelipadUsed;

    /// <summary>
    /// The base field initializer runs first and sets Free, then this constructor overwrites it, so
    /// a respawn event starts with None.
    /// </summary>
    public UpdateRespawnPieceEvent()
    {
        PieceType = PieceType.None;
    }
}
