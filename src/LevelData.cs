using System.Collections.Generic;

/// <summary>
/// A level of the map with its stages and its place in the level chains: Prev/Next follow the list
/// the level was built from (the main line, or one side quest).
/// </summary>
public class LevelData
{
    private readonly string m_id;
    private readonly int m_levelNumber;
    private readonly int m_nestingIndex;
    private readonly List<StageData> m_stages = new List<StageData>();

    public LevelData(LevelDefComparable def)
    {
        m_id = def.LevelId;
        m_levelNumber = def.Level;
        m_nestingIndex = def.IsMain ? 0 : 1;
    }

    public string Id
    {
        get { return m_id; }
    }

    public LevelData Prev { get; set; }
    public LevelData Next { get; set; }
    public LevelData NextInBranch { get; set; }

    public List<StageData> Stages
    {
        get { return m_stages; }
    }

    public int StagesCount
    {
        get { return m_stages.Count; }
    }

    public bool IsUnlocked { get; set; }

    /// <summary>
    /// 0 on the main line, above 0 in a side quest.
    /// </summary>
    public int NestingIndex
    {
        get { return m_nestingIndex; }
    }

    public bool IsMain
    {
        get { return m_nestingIndex == 0; }
    }

    public bool IsSide
    {
        get { return m_nestingIndex > 0; }
    }

    /// <summary>
    /// Main-line number: 15 for "15" and for "15-1".
    /// </summary>
    public int LevelNumber
    {
        get { return m_levelNumber; }
    }

    public override string ToString()
    {
        return "Level " + m_id;
    }
}
