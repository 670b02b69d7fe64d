/// <summary>
/// Asks every bonus lying on the board to fly to its counter now.
/// </summary>
public class AutocollectAllResourecesEvent : GameEvent
{
}
