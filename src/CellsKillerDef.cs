using Config;

/// <summary>
/// The "cellsKiller" part of a Sheriff level: when RemainingMovesWhenHighlight moves are left the
/// sheriff marks CountOfCellsToKill cells (of them, CountOfAffectedHighlevelPieces.x..y with big
/// pieces); at 0 moves he bombs them (the cells become walls) or takes coins, and gives MovesToAdd
/// moves either way. CountOfCellsToKill drops by one after each attack.
/// Keys: RemainingMovesWhenHighlight, CountOfCellsToKill, CountOfAffectedHighlevelPieces ("min,max"
/// or "min-max"), MovesToAdd.
/// </summary>
public class CellsKillerDef
{
    public struct Range
    {
        public int x;
        public int y;

        public Range(int min, int max)
        {
            x = min;
            y = max;
        }
    }

    private int m_remainingMovesWhenHighlight = 3;
    private int m_countOfCellsToKill = 2;
    private Range m_countOfAffectedHighlevelPieces = new Range(0, 1);
    private int m_movesToAdd = 5;

    public int RemainingMovesWhenHighlight
    {
        get { return m_remainingMovesWhenHighlight; }
    }

    public int CountOfCellsToKill
    {
        get { return m_countOfCellsToKill; }
        set { m_countOfCellsToKill = value; }
    }

    public Range CountOfAffectedHighlevelPieces
    {
        get { return m_countOfAffectedHighlevelPieces; }
    }

    public int MovesToAdd
    {
        get { return m_movesToAdd; }
    }

    public static CellsKillerDef Create(Container data)
    {
        var def = new CellsKillerDef
        {
            m_remainingMovesWhenHighlight = data.GetValue("RemainingMovesWhenHighlight", 3),
            m_countOfCellsToKill = data.GetValue("CountOfCellsToKill", 2),
            m_movesToAdd = data.GetValue("MovesToAdd", 5),
        };

        var range = data.GetValue("CountOfAffectedHighlevelPieces", "0,1");
        var parts = range.Split(new[] {',', '-', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 0)
        {
            var min = int.Parse(parts[0]);
            var max = parts.Length > 1 ? int.Parse(parts[1]) : min;
            def.m_countOfAffectedHighlevelPieces = new Range(min, max);
        }

        return def;
    }
}
