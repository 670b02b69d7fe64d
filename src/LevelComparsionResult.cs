/*
 * Flags enum; AfterOrSame is its own bit 8, distinct from Same | After, which is 3.
 */
using System;

[Flags]
public enum LevelComparsionResult
{
    Default = 0,
    Same = 1,
    After = 2,
    Before = 4,
    AfterOrSame = 8,
    BeforeOrSame = 16
}
