/// <summary>
/// Empty GameEvent subclass whose type alone serves as the message.
/// </summary>
public class MapBlockerReleasedEvent : GameEvent
{
}
