/// <summary>
/// The player bought a way on after a lost move (moves or a saw): touch comes back on.
/// </summary>
public class ReviveEvent : GameEvent
{
}
