/// <summary>
/// A level's board was loaded and initialised.
/// </summary>
public class LevelLoadedEvent : GameEvent
{
}
