/*
 * Four states numbered from zero, Idle being the default.
 */
using UnityEngine;

public enum BuildingStuffAnimationState
{
    Idle,
    Sad,
    SadToHappy,
    Happy
}
