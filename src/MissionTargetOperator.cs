/*
 * Three comparison operators with explicit codes; Unknown is zero.
 */
using UnityEngine;

public enum MissionTargetOperator
{
    Unknown = 0,
    GreaterOrEqual = 1,
    LessOrEqual = 2,
    Equal = 3
}
