using System.Collections.Generic;

/// <summary>
/// Turns the remaining moves into the given reward on the targets panel.
/// </summary>
public class RunCounterToMovesEvent : GameEvent
{
    public List<Price> Reward;
}
