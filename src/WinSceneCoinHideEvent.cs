/// <summary>
/// Hides the win scene's coins.
/// </summary>
public class WinSceneCoinHideEvent : GameEvent
{
}
