/*
 * Plain data records that describe board animations, with no behaviour of their own. Each subclass
 * of the empty base type carries only the cells, piece types, souls, bonuses or callbacks its
 * effect needs. The file also declares two GameEvent subclasses that hold no data.
 */
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine.Events;

/// <summary>
/// Holds no fields, so subclasses add everything specific to their effect.
/// </summary>
public class GameBoardAnimation
{
}

public class GameBoardAnimationMatch : GameBoardAnimation
{
    public bool AllowLevitation;
    public List<MatchStepDef> ListOfMatchSteps = new List<MatchStepDef>();
    public int Tag;
    public List<CellPoint> CellsToHighlightForLevitation;
}

public class GameBoardAnimationSpawn : GameBoardAnimation
{
    public CellPoint Point;
    public PieceType PieceType;
    public int Skin;
    public PieceSoul Soul;
    
}

public class GameBoardAnimationUpgrade : GameBoardAnimation
{
   

    public CellPoint Point;
    public PieceType PieceType;
    public PieceSoul Soul;
}

public class GameBoardAnimationSaw : GameBoardAnimation
{
    public GameBoardAnimationSawMode Mode;
    public CellPoint Point;
    public PieceSoul Soul;
    public List<BonusDef> Bonuses;

}

public class GameBoardAnimationUseHelicopter : GameBoardAnimation
{

    public CellPoint Point;
    public PieceType PieceType;
    public PieceSoul Soul;
    public int RegionTag;
}

public class GameBoardAnimationUseCrystal : GameBoardAnimation
{
    public CellPoint Point;

}

public class GameBoardAnimationWalk : GameBoardAnimation
{
    public List<MatchStepDef> Mathes;
    /// <summary>
    /// Readonly fixes only the list reference, so entries can still be added and removed.
    /// </summary>
    public readonly List<WalkDef> WalkDefs = new List<WalkDef>();
}

public class GameBoardAnimationTeleport : GameBoardAnimation
{
    public PieceType PieceType;
    public CellPoint From;
    public CellPoint To;
    public PieceSoul Soul;
}

public class GameBoardAnimationChest : GameBoardAnimation
{
    public CellPoint Point;
    public List<int> CountByMatchSteps;
    public bool Open;

    public List<BonusDef> Bonuses;
    public PieceType RewardItem;
}

public class GameBoardAnimationClearFog : GameBoardAnimation
{
    public HashSet<CellPoint> Points;
    /// <summary>
    /// A parameterless delegate that may be left null.
    /// </summary>
    public UnityAction CustomOnCompleteCallback;
}

public class GameboardAnimationsCompletedEvent : GameEvent
{
}

public class SpawnPiecesAnimationEnd : GameEvent
{
}
