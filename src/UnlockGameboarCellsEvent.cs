/*
 * Game event carrying a list of cells and a LockOtherCells flag.
 */
using System.Collections.Generic;

public class UnlockGameboarCellsEvent : GameEvent
{
    public UnlockGameboarCellsEvent() { }

    public bool LockOtherCells;

    public List<CellPoint> Cells;
}
