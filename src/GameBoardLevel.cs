using UnityEngine;

/// <summary>
/// The level the board shows: its LevelConfig and which of its grids (field/cells,
/// field/cells_1, ...) is played. LoadFromResources takes a level file name
/// ("Level_&lt;id&gt;_&lt;stage&gt;"); the stage's coin prize is added when the name carries one.
/// </summary>
public class GameBoardLevel : MonoBehaviour
{
    private LevelConfig m_levelConfig;
    private int m_fieldIndex;

    public LevelConfig LevelConfig
    {
        get { return m_levelConfig; }
    }

    public int FieldIndex
    {
        get { return m_fieldIndex; }
    }

    public void LoadFromResources(string levelFileName)
    {
        string level;
        int stage;
        if (!LevelUtils.GetLevelAndStageFromFileName(levelFileName, out level, out stage))
        {
            stage = -1;
        }

        m_levelConfig = LevelConfig.Load(levelFileName, stage);
        m_fieldIndex = ChooseFieldIndex(m_levelConfig);
    }

    /// <summary>
    /// One grid: that one. Several grids are variants of the level; the variant is picked at
    /// random for each attempt.
    /// </summary>
    private static int ChooseFieldIndex(LevelConfig config)
    {
        var count = config.Fields.Count;
        return count <= 1 ? 0 : RandomUtils.IntRange(0, count);
    }
}
