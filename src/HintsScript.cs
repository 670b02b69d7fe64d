/// <summary>
/// Layout of the hint panels' items.
/// </summary>
public static class HintsScript
{
    /// <summary>
    /// Horizontal gap between two items of a hint panel, in canvas units.
    /// </summary>
    public const float OffsetBetweenObjects = 10f;
}
