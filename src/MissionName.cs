/*
 * Explicit mission codes one to four; None is zero.
 */
using UnityEngine;

public enum MissionName : int
{
    None = 0,
    Score = 1,
    MovesLimit = 2,
    Build = 3,
    Collect = 4
}
