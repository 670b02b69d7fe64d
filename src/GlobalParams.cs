/// <summary>
/// Five parameter keys numbered from zero in declared order.
/// </summary>
public enum GlobalParams
{
    Level,
    Stage,
    ReturnToMapFromLevel,
    Reward,
    ReturnToMapDef
}
