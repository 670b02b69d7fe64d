/*
 * Three level kinds; Default is zero and the default.
 */
using UnityEngine;

public enum LevelType
{
    Default,
    Collect,
    Sheriff
}
