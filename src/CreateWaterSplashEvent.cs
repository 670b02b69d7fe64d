/// <summary>
/// Raised half a second after reward icons flew to the map when the rewards hold SpecialWater.
/// </summary>
public class CreateWaterSplashEvent : GameEvent
{
}
