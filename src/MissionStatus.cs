/*
 * Four statuses; Unknown is zero and the default.
 */
using UnityEngine;

public enum MissionStatus
{
    Unknown,
    InProgress,
    Success,
    Failed
}
