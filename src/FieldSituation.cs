/*
 * Bit flags combined with OR; CanUseStorage | CanUseSaw is 4 + 16 = 20.
 */
using System;

[Flags]
public enum FieldSituation
{
    Standard = 0,
    FreeCellsWithoutFog = 1,
    CanUseHelicopter = 2,
    CanUseStorage = 4,
    CanUseSaw = 16,
    CanDoSomeMove = 32,
    LevitationInProgress = 64
}
