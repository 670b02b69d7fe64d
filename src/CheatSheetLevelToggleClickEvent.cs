/// <summary>
/// Reports a level row's id and its three stage toggle states after a click.
/// </summary>
public class CheatSheetLevelToggleClickEvent : GameEvent
{
    public bool T1;
    public bool T2;
    public bool T3;
    public string Level;
}
