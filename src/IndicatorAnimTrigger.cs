/*
 * Five triggers after Unknown, the zero default.
 */
using UnityEngine;

public enum IndicatorAnimTrigger
{
    Unknown,
    Show,
    Hide,
    Update,
    Flare,
    HideFast
}
