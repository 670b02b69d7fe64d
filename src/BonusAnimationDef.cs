/*
 * Value struct holding a position, jump duration and final jump position.
 */
using UnityEngine;

public struct BonusAnimationDef
{
    public Vector3 pos;
    public float jumpDuration;
    public Vector2 jumpFinalPos;
}
