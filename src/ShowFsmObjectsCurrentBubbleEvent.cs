/// <summary>
/// Raised when a quest step changed nothing: each quest object shows the dialog of its state.
/// </summary>
public class ShowFsmObjectsCurrentBubbleEvent : GameEvent
{
}
