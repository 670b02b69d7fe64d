/*
 * Four building states; Idle is zero, so it is the default.
 */
using UnityEngine;

public enum BuildingAnimationState
{
    Idle,
    Highlight,
    RebuildAnimated,
    Rebuilded,
}
