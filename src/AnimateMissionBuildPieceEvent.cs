/*
 * Game event carrying a built-piece event and an already-completed flag.
 */
using UnityEngine;

public class AnimateMissionBuildPieceEvent : GameEvent
{
    public PieceBuildedEvent PieceBuildedEvent;
    public bool IsAlreadyCompleted;
}
