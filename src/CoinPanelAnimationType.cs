/// <summary>
/// Show and Hide values with None as the zero default.
/// </summary>
public enum CoinPanelAnimationType
{
    None,
    Show,
    Hide
}
