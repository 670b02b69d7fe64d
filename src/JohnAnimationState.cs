/*
 * None is explicitly zero; the other states count up from one.
 */
using UnityEngine;

public enum JohnAnimationState
{
    None = 0,
    Active,
    Active2,
    Sleep,
    ActiveAfterSleep
}
