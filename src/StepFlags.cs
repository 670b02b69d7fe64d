using System;

/// <summary>
/// Options for one LogicProcessor step; None (0) is the empty set.
/// </summary>
[Flags]
public enum StepFlags
{
    None = 0,
    SkipLevitation = 1,
    SkipSpawnNewPieceInRespawn = 2
}
