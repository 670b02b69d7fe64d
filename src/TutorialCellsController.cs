/*
 * Manages the highlight overlays on board cells, creating one TutorialCell prefab instance per
 * highlighted point and destroying it on request. Two dictionaries keep plain tutorial highlights
 * and crystal highlights apart, so each group can be cleared on its own.
 * HighlightTutorialCellsEvent and ClearClearAllTutorialCellsEvent reach the same methods through
 * the dispatcher, and the owner must call OnDestroy to detach those listeners.
 */
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine;

public class ClearClearAllTutorialCellsEvent : GameEvent
{
}

public class HighlightTutorialCellsEvent : GameEvent
{
    /// <summary>
    /// Points to highlight; each one goes through HighlightTutorialCell, so points that are already
    /// highlighted are skipped.
    /// </summary>
    public List<CellPoint> Cells;
}

public class TutorialCellsController
{
    private readonly GameBoardRenderer m_gameBoardRenderer;
    private GameObject m_tutorialCellPrefab;
    /// <summary>
    /// One overlay per cell; the key check before Add keeps duplicates out, since Dictionary.Add
    /// throws on a repeated key.
    /// </summary>
    private readonly Dictionary<CellPoint, GameObject> m_tutorialCells = new Dictionary<CellPoint, GameObject>();
    /// <summary>
    /// Crystal highlights are tracked separately, so ClearAllTutorialCells leaves them in place and
    /// ClearAllCrystalCells leaves tutorial highlights alone.
    /// </summary>
    private readonly Dictionary<CellPoint, GameObject> m_crystalCells = new Dictionary<CellPoint, GameObject>();

    public TutorialCellsController(GameBoardRenderer gameBoardRenderer)
    {
        LeakWatcher.Instance.Ctor(this);
        m_gameBoardRenderer = gameBoardRenderer;
        EventDispatcher.Instance.AddListener<ClearClearAllTutorialCellsEvent>(OnClearClearAllTutorialCellsEvent);
        EventDispatcher.Instance.AddListener<HighlightTutorialCellsEvent>(OnCHighlightTutorialCellsEvent);
    }

    ~TutorialCellsController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    /// <summary>
    /// Removes all listners from EventDispatcher.Instance.
    /// MUST be called when the owner of this class is being destroyed.
    /// The owner must be MonoBehaviour or derived from, and Destroy() should be called from its OnDestroy().
    /// </summary>
    public void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ClearClearAllTutorialCellsEvent>(OnClearClearAllTutorialCellsEvent);
        EventDispatcher.Instance.RemoveListener<HighlightTutorialCellsEvent>(OnCHighlightTutorialCellsEvent);
    }

    private void OnCHighlightTutorialCellsEvent(HighlightTutorialCellsEvent e)
    {
        foreach (CellPoint cellPoint in e.Cells)
        {
            HighlightTutorialCell(cellPoint);
        }
    }

    private void OnClearClearAllTutorialCellsEvent(ClearClearAllTutorialCellsEvent e)
    {     
        ClearAllTutorialCells();
    }

    public void HighlightTutorialCell(CellPoint p)
    {
        // The prefab is loaded on first use by either highlight method and then reused.
        if (m_tutorialCellPrefab == null)
        {
            m_tutorialCellPrefab = ResourcesManager.Instance.Load<GameObject>("Cells/TutorialCell", true);
        }

        // Only the tutorial dictionary is checked, so a point that already has a crystal highlight
        // gets a second overlay here; HighlightCrystalCell, by contrast, refuses points found in
        // either dictionary.
        if (!m_tutorialCells.ContainsKey(p))
        {
            var tutorialCell = Object.Instantiate(m_tutorialCellPrefab);
            var position = (Vector3)m_gameBoardRenderer.GetCellWorldPositionInUnits(p);
            // Both highlight methods set the same Z of -4, so both kinds of overlay sit at one
            // depth.
            position.z = -4f;
            tutorialCell.transform.position = position;
            m_tutorialCells.Add(p, tutorialCell);
        }
    }

    public void ClearTutorialCell(CellPoint p)
    {
        GameObject cell;
        if (m_tutorialCells.TryGetValue(p, out cell))
        {
            // The entry is removed before Destroy so the dictionary never holds a destroyed
            // object; points that were never highlighted are ignored.
            m_tutorialCells.Remove(p);
            Object.Destroy(cell);
        }
    }

    public void ClearAllTutorialCells()
    {
        foreach (var cell in m_tutorialCells.Values)
        {
            Object.Destroy(cell);
        }
        // Cleared after the loop, because changing a Dictionary while enumerating its Values
        // throws.
        m_tutorialCells.Clear();
    }

    public void HighlightCrystalCell(CellPoint p)
    {
        if (m_tutorialCellPrefab == null)
        {
            m_tutorialCellPrefab = ResourcesManager.Instance.Load<GameObject>("Cells/TutorialCell", true);
        }

        if (!m_tutorialCells.ContainsKey(p) && !m_crystalCells.ContainsKey(p))
        {
            var tutorialCell = Object.Instantiate(m_tutorialCellPrefab);
            var position = (Vector3) m_gameBoardRenderer.GetCellWorldPositionInUnits(p);
            position.z = -4f;
            tutorialCell.transform.position = position;
            m_crystalCells.Add(p, tutorialCell);
        }
    }

    public void ClearAllCrystalCells()
    {
        foreach (var cell in m_crystalCells.Values)
        {
            Object.Destroy(cell);
        }
        m_crystalCells.Clear();
    }
}
