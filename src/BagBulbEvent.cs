/// <summary>
/// A bonus of this currency reached its bag.
/// </summary>
public class BagBulbEvent : GameEvent
{
    public CurrencyType type;
}
