/// <summary>
/// Raised when a quest step changed nothing: each quest object highlights the levels of its state.
/// </summary>
public class HighlightFsmObjectsCurrentLevelsEvent : GameEvent
{
    public bool Animated;
    public bool NoScroll;
}
