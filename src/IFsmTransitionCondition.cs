/// <summary>
/// Boolean check paired with a text description of the condition.
/// </summary>
public interface IFsmTransitionCondition
{
    bool Check();
    string GetDescription();
}
