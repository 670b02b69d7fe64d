/*
 * Unknown is the zero default; None is a separate member with value 3.
 */
using UnityEngine;

public enum MissionTargetAction
{
    Unknown,
    Success,
    Fail,
    None
};
