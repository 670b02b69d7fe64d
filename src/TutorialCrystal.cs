/*
 * Runs the crystal tutorial. The constructor hides the crystal, John and Saw inventory indicators,
 * blocks touch on John and Saw, and then listens for moves. Until a suitable board appears, every
 * move rescans the field. Once there are at least two A2 pieces and some cell lets a crystal give
 * an A2 match, it locks the board, requests a crystal piece, selects the inventory crystal and,
 * after a bubble closes, highlights the target cells. The next move that places a Crystal ends the
 * tutorial: it restores inventory touch and indicators and unsubscribes.
 */
using DG.Tweening;
using Sellevo.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TutorialCrystal : TutorialGeneric
{
    /// <summary>
    /// Released in Destroy through Cleanup when it is set.
    /// </summary>
    private TutorialCrystalHelper m_helper;
    private bool m_isBoberOnScreen;
    private InventoryItem m_inventory;
    /// <summary>
    /// Switches OnMoveMadeEvent from scanning the board to waiting for the crystal placement.
    /// CheckSituationOnTheField sets it as soon as it finds one candidate cell.
    /// </summary>
    private bool m_isFirstCrystalUsed;

    public TutorialCrystal(GameBoard gameboard,
                             GameBoardRenderer gameboardRenderer,
                             LogicProcessor logicProcessor)
        : base("crystal", gameboard, gameboardRenderer, logicProcessor)
    {
        // The crystal's touch state is left unchanged, unlike John and Saw below; only its
        // indicator stays hidden until StopTutorial.
        m_inventory = m_gameboard.GetInventoryItem(CurrencyType.PgotCrystal);
        m_inventory.ToggleIndicator(false);

        var johnItem  = m_gameboard.GetInventoryItem(CurrencyType.PgotJohn);
        johnItem.ToggleIndicator(false);
        johnItem.IsTouchEnabled = false;

        var sawItem = m_gameboard.GetInventoryItem(CurrencyType.PgotSaw);
        sawItem.ToggleIndicator(false);
        sawItem.IsTouchEnabled = false;

        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
    }

    public override void Destroy()
    {
        base.Destroy();
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
        if (m_helper != null)
            m_helper.Cleanup();
    }

    /// <summary>
    /// Expects the candidate cells from CheckSituationOnTheField; an empty list is logged and
    /// ignored.
    /// </summary>
    void StartCrystalTutorial(List<CellPoint> list)
    {
        if (list.Count <= 0)
        {
            Logger.LogError("TutorialCrystal::StartCrystalTutorial() - list.Count <= 0");
            return;
        }
        // Every cell is locked first, so only the free candidates unlocked in the bubble callback
        // can be used.
        m_gameboard.LockAllCells();

        CreateNewPieceInInventory(PieceType.Crystal);
        // Respawn touch is disabled while the player is pointed at the inventory crystal.
        m_respawn.IsTouchEnabled = false;

        var seq = DOTween.Sequence();
        // The 2.1 s wait comes before the inventory crystal is selected. ShowBober adds its own 1
        // s, so the bubble appears about 3.1 s after this call.
        seq.AppendInterval(2.1f);
        seq.AppendCallback(() =>
        {
            EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent()
            {
                Source = PieceDragSource.Inventory,
                Tag = m_inventory.Tag
            });

            AnalyticsStepStarted(10);
            ShowBober(5, () =>
            {
                // highlight cells
                foreach(var p in list)
                {
                    // Occupied candidates are skipped here, but HighlightAndPointCell still
                    // unlocks and highlights list[0] whatever it holds.
                    if (m_gameboard.GetPieceAtCell(p) != PieceType.Free)
                        continue;
                    m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(p);
                    m_gameboard.UnlockCell(p);
                }
                m_tutorialHandController.Enable();
                SetHandStartToInventory(m_inventory.CurrencyType);
                HighlightAndPointCell(list[0]);
            });
        });

    }

    void CheckSituationOnTheField()
    {
        // Counting stops at two A2 pieces, since two is all the second pass needs. The exit flag
        // carries the inner break out of the column loop.
        int count = 0;
        bool exit = false;

        for (int i = 0; i < m_gameboard.Settings.FieldWidth; ++i)
        {
            if (exit)
                break;
            for (int j = 0; j < m_gameboard.Settings.FieldHeight; ++j)
            {
                var p = m_gameboard.GetPieceAtCell(new CellPoint(i, j));
                if (p == PieceType.A2)
                    ++count;
                if (count == 2)
                {
                    exit = true;
                    break;
                }
            }
        }
        if(count >= 2)
        {
            var list = new List<CellPoint>();
            // Walls are skipped using the cloned logic matrix. Example: with two A2 pieces on the
            // board, a cell where FindBestMatchForCrystal returns A2 is added, while a cell
            // holding an Obstacle is not.
            var matrix = m_gameboard.GetLogicMatrixClone();
            for (int i = 0; i < m_gameboard.Settings.FieldWidth; ++i)
            {
                for (int j = 0; j < m_gameboard.Settings.FieldHeight; ++j)
                {
                    var p = new CellPoint(i, j);
                    if (matrix[i, j] == PieceType.Wall)
                        continue;

                    if (m_logicProcessor.IsCanMatchUsingCrystalAtPoint(p))
                    {
                        var type = m_logicProcessor.FindBestMatchForCrystal(p);
                        if(type == PieceType.A2 && m_gameboard.GetPieceAtCell(p) != PieceType.Obstacle)
                        {
                            m_isFirstCrystalUsed = true;
                            list.Add(p);
                        }
                    }
                }
            }
            if (list.Count > 0)
                StartCrystalTutorial(list);
        }

    }


    public void OnMoveMadeEvent(MoveMadeEvent e)
    {
        // Before a candidate is found, each move triggers a rescan; afterwards only a move that
        // placed a Crystal ends the tutorial.
        if(!m_isFirstCrystalUsed)
            CheckSituationOnTheField();
        else
        {
            if (e.PlacedPieceType == PieceType.Crystal)
                StopTutorial();
        }

    }

    void StopTutorial()
    {
        // Starting analytics step 20 also reports step 10 as completed.
        AnalyticsStepStarted(20);
        m_tutorialHandController.Disable();
        m_respawn.IsTouchEnabled = true;
        m_inventory.ToggleIndicator(true);
        ToggleInventory(CurrencyType.PgotJohn, true);
        ToggleInventory(CurrencyType.PgotSaw, true);
        this.IsWorks = false;
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
    }
}
