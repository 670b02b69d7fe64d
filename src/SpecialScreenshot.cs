/// <summary>
/// State carried by SpecialBuildingMakingScreenshot: the map is being baked (Show) or done (Hide).
/// </summary>
public enum SpecialScreenshot
{
    Show,
    Hide
}
