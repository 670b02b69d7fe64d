/// <summary>
/// GameEvent carrying a Price list, which stays null unless the sender assigns one.
/// </summary>
public class RewardRecievedEvent : GameEvent
{
    public System.Collections.Generic.List<Price> Reward;
}
