/// <summary>
/// Clears the marks of the cells a levitating piece may land on.
/// </summary>
public class ClearAllLevitationCellsEvent : GameEvent
{
}
