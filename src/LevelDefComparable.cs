using System;

/// <summary>
/// A level file name parsed into its parts. Accepts "Level_15-1_1.xml", "Level_15-1_1" and
/// "15-1_1": LevelId "15-1", Stage 1, Level 15 (the main-line number), World 1 (the only world;
/// progress keys say "World_1"). Ids with a "-" are side quests hanging off the main level before
/// the dash.
/// </summary>
public class LevelDefComparable : IComparable<LevelDefComparable>
{
    public const int DEFAULT_WORLD = 1;

    private readonly string m_levelId;
    private readonly int m_stage;
    private readonly int m_level;
    private readonly int m_subLevel;

    public LevelDefComparable(string fileName)
    {
        string level;
        int stage;
        if (!LevelUtils.GetLevelAndStageFromFileName(fileName, out level, out stage))
        {
            throw new ArgumentException("LevelDefComparable: can't parse level file name: " + fileName);
        }

        m_levelId = level;
        m_stage = stage;

        string[] parts = level.Split('-');
        m_level = int.Parse(parts[0]);
        m_subLevel = parts.Length > 1 ? int.Parse(parts[1]) : 0;
    }

    public string LevelId
    {
        get { return m_levelId; }
    }

    public int Stage
    {
        get { return m_stage; }
    }

    /// <summary>
    /// Main-line number: 15 for "15" and for "15-2".
    /// </summary>
    public int Level
    {
        get { return m_level; }
    }

    /// <summary>
    /// Position inside a side quest: 2 for "15-2", 0 on the main line.
    /// </summary>
    public int SubLevel
    {
        get { return m_subLevel; }
    }

    public int World
    {
        get { return DEFAULT_WORLD; }
    }

    public bool IsMain
    {
        get { return m_subLevel == 0; }
    }

    /// <summary>
    /// Orders by main level, then side-quest position (main line first), then stage.
    /// </summary>
    public int CompareTo(LevelDefComparable other)
    {
        if (other == null)
        {
            return 1;
        }

        int result = m_level.CompareTo(other.m_level);
        if (result == 0)
        {
            result = m_subLevel.CompareTo(other.m_subLevel);
        }
        if (result == 0)
        {
            result = m_stage.CompareTo(other.m_stage);
        }
        return result;
    }

    public override string ToString()
    {
        return LevelUtils.GetLevelFileName(m_levelId, m_stage);
    }
}
