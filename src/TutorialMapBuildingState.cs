/// <summary>
/// Steps of TutorialMapBuilding, whose State is a plain int (0-7): 3 points at the builder,
/// 4 is reached when the builder (the tumbleweed) has been clicked.
/// </summary>
public static class TutorialMapBuildingState
{
    public const int NotStarted = 0;
    public const int PointAtBuilder = 3;
    public const int TumbleweedCollected = 4;
}
