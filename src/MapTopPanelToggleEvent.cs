/// <summary>
/// Shows or hides the map's top panel (hidden while a tutorial bubble covers it).
/// </summary>
public class MapTopPanelToggleEvent : GameEvent
{
    public bool isShow;
}
