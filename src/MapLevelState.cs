/// <summary>
/// NotStarted is 0 and Locked is 4, declared last.
/// </summary>
public enum MapLevelState
{
    NotStarted,
    Bronze,
    Silver,
    Gold,
    Locked
}
