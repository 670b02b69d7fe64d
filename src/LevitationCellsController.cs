/*
 * Marks board cells by listening on the global EventDispatcher. A highlight event places one
 * marker object at each new cell's board position and records it by cell, and a clear event
 * destroys every marker. The owner must call OnDestroy to unsubscribe and remove the markers that
 * are still on screen.
 */
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine;

/// <summary>
/// Marks the cells a levitating piece may land on (HighlightLevitationCellsEvent) and clears the
/// marks before the next step (ClearAllLevitationCellsEvent). Sibling of TutorialCellsController.
/// </summary>
public class LevitationCellsController
{
    private readonly GameBoardRenderer m_gameBoardRenderer;
    private GameObject m_cellPrefab;
    /// <summary>
    /// One marker per cell. Its keys are what HighlightedCells reports.
    /// </summary>
    private readonly Dictionary<CellPoint, GameObject> m_cells = new Dictionary<CellPoint, GameObject>();

    public LevitationCellsController(GameBoardRenderer gameBoardRenderer)
    {
        LeakWatcher.Instance.Ctor(this);
        m_gameBoardRenderer = gameBoardRenderer;
        EventDispatcher.Instance.AddListener<HighlightLevitationCellsEvent>(OnHighlightLevitationCellsEvent);
        EventDispatcher.Instance.AddListener<ClearAllLevitationCellsEvent>(OnClearAllLevitationCellsEvent);
    }

    ~LevitationCellsController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public IEnumerable<CellPoint> HighlightedCells
    {
        get { return m_cells.Keys; }
    }

    /// <summary>
    /// Must be called from the owner's OnDestroy.
    /// </summary>
    public void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<HighlightLevitationCellsEvent>(OnHighlightLevitationCellsEvent);
        EventDispatcher.Instance.RemoveListener<ClearAllLevitationCellsEvent>(OnClearAllLevitationCellsEvent);
        ClearAll();
    }

    private void OnHighlightLevitationCellsEvent(HighlightLevitationCellsEvent e)
    {
        if (e.Cells == null)
        {
            return;
        }

        if (m_cellPrefab == null)
        {
            // The prefab is loaded on the first highlight with cells and then reused. If the load
            // returns null, every cell is skipped and the next event tries again.
            m_cellPrefab = ResourcesManager.Instance.Load<GameObject>("Cells/TutorialCell", true);
        }

        foreach (var p in e.Cells)
        {
            // A cell repeated in the same event or a later one keeps its existing marker, so it
            // never gets two.
            if (m_cells.ContainsKey(p) || m_cellPrefab == null)
            {
                continue;
            }

            var cell = Object.Instantiate(m_cellPrefab);
            var position = (Vector3) m_gameBoardRenderer.GetCellWorldPositionInUnits(p);
            // The fixed z replaces whatever depth the board position had.
            position.z = -4f;
            cell.transform.position = position;
            m_cells.Add(p, cell);
        }
    }

    private void OnClearAllLevitationCellsEvent(ClearAllLevitationCellsEvent e)
    {
        ClearAll();
    }

    private void ClearAll()
    {
        foreach (var cell in m_cells.Values)
        {
            // A marker already destroyed elsewhere compares equal to null in Unity and is skipped.
            if (cell != null)
            {
                Object.Destroy(cell);
            }
        }

        // The dictionary is cleared after the loop, because removing entries while enumerating
        // would throw.
        m_cells.Clear();
    }
}
