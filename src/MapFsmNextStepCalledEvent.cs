/// <summary>
/// Empty GameEvent subclass that carries no data beyond its type.
/// </summary>
public class MapFsmNextStepCalledEvent : GameEvent
{
}
