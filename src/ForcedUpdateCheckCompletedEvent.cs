/// <summary>
/// Game event that carries the action chosen by a forced update check.
/// </summary>
public class ForcedUpdateCheckCompletedEvent : GameEvent
{
    public Backend.ForcedUpdateAction Action;
}
