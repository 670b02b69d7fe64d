/// <summary>
/// Build stages of the ship shown by ShipStatesSwitcher.
/// </summary>
public enum ShipGraphicsState
{
    Unknown,
    State1,
    State2,
    State3,
    State4
}
