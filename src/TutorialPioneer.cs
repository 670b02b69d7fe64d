/*
 * Guides the player through building a B2 piece and then lifts fog over the whole field. Steps 1
 * and 3 lock the board and show a ShowBober dialog whose callback calls NextStep; steps 2 and 4
 * unlock it for the player. Two event listeners cooperate through _isB2Builded: PieceBuildedEvent
 * sets it when a B2 is built. The next MoveMadeEvent then moves the step counter, clears fog and
 * unsubscribes both listeners.
 */
#region using

using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Sellevo;
using Config;

#endregion

public class TutorialPioneer : TutorialGeneric
{
    private bool _isB2Builded = false;


    public TutorialPioneer(GameBoard gameboard,
                           GameBoardRenderer gameboardRenderer,
                            LogicProcessor logicProcessor)
        : base("soldier", gameboard, gameboardRenderer, logicProcessor)
    {
        m_tutorialHandController.Disable();
        DestroyStorageAndHelipad();
        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotSaw);
        HideInventoryItem(CurrencyType.PgotJohn);

        // These two listeners are removed either in OnMoveMadeEvent once a B2 exists or in
        // Destroy.
        EventDispatcher.Instance.AddListener<PieceBuildedEvent>(OnPieceBuildedEvent);
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
    }

    public override void Destroy()
    {
        base.Destroy();
        EventDispatcher.Instance.RemoveListener<PieceBuildedEvent>(OnPieceBuildedEvent);
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
    }

    #region callbacks
    void OnMoveMadeEvent(MoveMadeEvent e)
    {
        if (_isB2Builded)
        {
            m_gameboard.LockAllCells();
            ClearHighlight();
            // Forcing the counter to 10 before NextStep leaves the Step1 to Step5 sequence
            // regardless of which step was current.
            m_step = 10;
            NextStep();
            ClearFog();
            EventDispatcher.Instance.RemoveListener<PieceBuildedEvent>(OnPieceBuildedEvent);
            EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
        }
    }

    void OnPieceBuildedEvent(PieceBuildedEvent e)
    {
        if (e.PieceType == PieceType.B2)
        {
            _isB2Builded = true;
        }
    }

    void ClearFog()
    {
        var list = new List<CellPoint>();
        // Collects every cell of the FieldWidth by FieldHeight grid, so 7 by 9 gives 63 points.
        // All cells are unlocked only after the 0.75 s fog clearing calls back.
        for (int i = 0; i < m_gameboard.Settings.FieldWidth; i++)
        {
            for (int j = 0; j < m_gameboard.Settings.FieldHeight; j++)
            {
                list.Add(new CellPoint(i, j));
            }
        }
        m_gameboard.ClearFogAtCells(list, 0.75f, () =>
        {
             m_gameboard.UnlockAllCells();
        });
       
    }

    #endregion


    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        m_gameboard.LockAllCells();
        ShowBober(7, NextStep);

    }
    protected override void Step2()
    {
        AnalyticsStepStarted(20);
        m_gameboard.UnlockAllCells();
    }
    protected override void Step3()
    {
        AnalyticsStepStarted(30);
        m_gameboard.LockAllCells();
        ShowBober(8, NextStep);
    }
    protected override void Step4()
    {
	    AnalyticsStepStarted(40);
        m_gameboard.UnlockAllCells();
		HighlightCellsNearType(PieceType.B1);
    }

    protected override void Step5()
    {
	    AnalyticsStepStarted(50);
        m_gameboard.UnlockAllCells();
		HighlightCellsNearType(PieceType.B1);
		IsWorks = false;
	    ShowInventoryItem(CurrencyType.PgotCrystal);
		ShowInventoryItem(CurrencyType.PgotSaw);
	    ShowInventoryItem(CurrencyType.PgotJohn);
    }
}
