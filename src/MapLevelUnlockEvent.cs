/// <summary>
/// GameEvent carrying a level identifier as a string, defaulting to "1".
/// </summary>
public class MapLevelUnlockEvent : GameEvent
{
    public string Level = "1";
}
