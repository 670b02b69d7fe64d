using System.Collections.Generic;

/// <summary>
/// The bonuses one move dropped (match drops, cargo, chest rewards).
/// </summary>
public class BonusesDroppedEvent : GameEvent
{
    public List<BonusDef> Bonuses;
}
