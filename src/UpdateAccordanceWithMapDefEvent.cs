/// <summary>
/// Raised before returned rewards fly in, so counters can show the values without them.
/// </summary>
public class UpdateAccordanceWithMapDefEvent : GameEvent
{
    public ReturnToMapDef MapDef;
}
