using System.Collections.Generic;

/// <summary>
/// Marks the cells a levitating piece may land on.
/// </summary>
public class HighlightLevitationCellsEvent : GameEvent
{
    public List<CellPoint> Cells;
}
