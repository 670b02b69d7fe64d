/// <summary>
/// Tells the UI counter of ItemType to leave RewardValue out until the reward icons land.
/// </summary>
public class UpdateAccordanceWithMapDefForUiEvent : GameEvent
{
    public CurrencyType ItemType;
    public int RewardValue;
}
