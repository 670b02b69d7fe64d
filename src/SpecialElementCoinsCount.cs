/// <summary>
/// How many reward coins a special-building element holds; stored as an int in progress, where
/// None (0) means nothing to collect.
/// </summary>
public enum SpecialElementCoinsCount
{
    None = 0,
    One = 1,
    Max = 2,
    ManyCoins = 3,
    Time = 4
}
