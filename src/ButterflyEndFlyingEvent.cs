/// <summary>
/// The board's butterfly finished its flight; the renderer spawns the next one.
/// </summary>
public class ButterflyEndFlyingEvent : GameEvent
{
}
