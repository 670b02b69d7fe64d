using System.Collections.Generic;

/// <summary>
/// What a finished level hands back to the map (scene parameter GlobalParams.ReturnToMapDef).
/// A struct: the map passes it as ReturnToMapDef? and unboxes it from the parameters.
/// </summary>
public struct ReturnToMapDef
{
    public bool IsCompleted;
    public string LevelId;
    public int Stage;
    public List<Price> Rewards;
}
