using UnityEngine;

/// <summary>
/// Board geometry: the grid size of the loaded level (GameBoardLevel, 6x6 before a level is
/// loaded), the size of one cell in world units and the offset of cell (0,0) from the board.
/// </summary>
public class GameBoardSettings : MonoBehaviour
{
    private const int DEFAULT_FIELD_SIZE = 6;

    [SerializeField] private Vector2 m_sizeOfOneCell = new Vector2(90f, 90f);
    [SerializeField] private float m_offsetWidth;
    [SerializeField] private float m_offsetHeight;

    public int FieldWidth
    {
        get
        {
            var positions = GetCellsPositions();
            return positions != null ? positions.Width : DEFAULT_FIELD_SIZE;
        }
    }

    public int FieldHeight
    {
        get
        {
            var positions = GetCellsPositions();
            return positions != null ? positions.Height : DEFAULT_FIELD_SIZE;
        }
    }

    public Vector2 SizeOfOneCell
    {
        get { return m_sizeOfOneCell; }
    }

    public float OffsetWidth
    {
        get { return m_offsetWidth; }
    }

    public float OffsetHeight
    {
        get { return m_offsetHeight; }
    }

    private CellsPositions GetCellsPositions()
    {
        var level = GetComponent<GameBoardLevel>();
        if (level == null || level.LevelConfig == null || level.LevelConfig.CellPositions.Count == 0)
        {
            return null;
        }

        var index = Mathf.Clamp(level.FieldIndex, 0, level.LevelConfig.CellPositions.Count - 1);
        return level.LevelConfig.CellPositions[index];
    }
}
