/// <summary>
/// Raised when a level's reward has been claimed on the map.
/// </summary>
public class ShowFlowersEvent : GameEvent
{
    public LevelDef LevelDef;
}
