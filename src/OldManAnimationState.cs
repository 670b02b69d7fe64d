/*
 * Three states numbered from zero; Idle is the default.
 */
using UnityEngine;

public enum OldManAnimationState
{
    Idle,
    Sad,
    Happy
}
