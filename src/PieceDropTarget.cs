/*
 * Allowed drop targets; NotSet is zero and Any is four.
 */
using UnityEngine;

public enum PieceDropTarget
{
    NotSet,
    FreeCell,
    OccupiedCell,
    FreeOrOccupiedCell,
    Any
}
