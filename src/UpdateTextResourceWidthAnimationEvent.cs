/// <summary>
/// Tells the UI counter of type to count from oldValue to newValue after startDelay seconds.
/// </summary>
public class UpdateTextResourceWidthAnimationEvent : GameEvent
{
    public CurrencyType type;
    public int newValue;
    public int oldValue;
    public float startDelay;
}
