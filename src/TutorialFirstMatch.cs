/*
 * Scripts the first-match tutorial as eight steps driven by the base class. The intro bubble
 * starts Step1, each later move advances one step, and Step4 advances when its bubble closes
 * instead. Each step locks the board, then unlocks and highlights only the cells the player should
 * use and points the hand at them. Step8 clears everything and marks the tutorial as finished.
 */
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class TutorialFirstMatch : TutorialGeneric
{
    private TutorialArrow m_tutorialArrow;
    public TutorialFirstMatch(GameBoard gameboard,
                           GameBoardRenderer gameboardRenderer,
                           LogicProcessor logicProcessor)
        : base("first_match", gameboard, gameboardRenderer, logicProcessor)
    {
        // The storage is deactivated, the helipad destroyed and the shop button hidden for the
        // tutorial.
        DestroyStorageAndHelipad();
        HideShopButton();
        // The base class ignores moves that report LevitationStarted when counting steps; this
        // flag stays set for the whole tutorial.
        m_gameboard.LogicProcessor.AddPermanentStepFlag(StepFlags.SkipLevitation);
        // The intro bubble; closing it starts Step1 (TutorialBoberClosedEvent at step 0).
        ShowBober(1);
    }

    protected override void Step1()
    {
        AnalyticsStepStarted(10);

        // The hand goes from the respawn to (2,1), which is the only unlocked cell.
        SetHandStartToRespawn();
        m_tutorialHandController.Enable();
        m_gameboard.LockAllCells();
        HighlightAndPointCell(new CellPoint(2, 1));
    }

    protected override void Step2()
    {
        AnalyticsStepStarted(20);

        ClearHighlight();
        m_gameboard.LockAllCells();
        PointHandToCell(new CellPoint(1, 1));
        // The hand stays enabled from Step1. Only the free cells beside (2,1) are unlocked, while
        // the hand points at (1,1).
        HighlightFreeCellsNearPoint(new CellPoint(2, 1));
    }

    protected override void Step3()
    {
        AnalyticsStepStarted(30);

        ClearHighlight();
        m_gameboard.LockAllCells();
        // Unlocks every free cell beside any A1 piece and aims the hand at the first one found.
        HighlightCellsNearTypeAndShowHand(PieceType.A1);
    }

    protected override void Step4()
    {
        AnalyticsStepStarted(40);

        // No cell is unlocked, so no move can advance this step; the bubble's close action calls
        // NextStep instead.
        m_gameboard.LockAllCells();
        m_tutorialHandController.Disable();

        var texts = new List<string>()
        {
            Localizator.Instance.Get("tutorial.1.bober.1-1"),
            Localizator.Instance.Get("tutorial.1.bober.1-2")
        };

        // UI elements for Bober call trick
        var target = GameObject.Find("TargetPiecePrefab(Clone)").transform;
        var parent = GameObject.Find("CanvasUI").transform;
        // Gives the target piece its own sorting on the Dialogs layer at order 101, the same order
        // set on the arrow below. The Canvas is destroyed again once the bubble closes.
        var targetCanvasSortingOrder = target.gameObject.AddComponent<Canvas>();
        targetCanvasSortingOrder.overrideSorting = true;
        targetCanvasSortingOrder.sortingOrder = 101;
        targetCanvasSortingOrder.sortingLayerName = "Dialogs";

        // Set when the bubble closes, so the delayed arrow is not created afterwards.
        bool closed = false;
        UnityAction action = () =>
        {
            var closeSeq = DOTween.Sequence();
            closeSeq.AppendInterval(0.2f);

            closeSeq.AppendCallback(() =>
            {
                UnityEngine.Object.Destroy(targetCanvasSortingOrder);
                closed = true;
                if (m_tutorialArrow != null)
                    m_tutorialArrow.Hide();
                NextStep();
            });
        };

        var seq = DOTween.Sequence();
        seq.AppendInterval(0.6f);
        // The bubble appears after 0.6 s plus ShowBober's 1.0 s, about 1.6 s. The arrow comes at
        // 0.6 + 1.5 = 2.1 s unless the bubble was already closed.
        seq.AppendCallback(() =>
        {
            // left bober for the tutoril 1 step 4
            ShowBober(texts, action, TextBoberEnum.Robin, Direction.Left, DialogState.EndHideAnimation);
        });
        seq.AppendInterval(1.5f);
        seq.AppendCallback(() =>
        {
            if (closed)
                return;
            // tutorial arrow
            m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, target, new Vector2(9f, -30f), parent);
            m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
        });
    }

    protected override void Step5()
    {
        AnalyticsStepStarted(50);

        ClearHighlight();
        m_gameboard.LockAllCells();
        // Re-enables the hand that Step4 disabled.
        m_tutorialHandController.Enable();
        HighlightAndPointCell(new CellPoint(0, 3));
    }

    protected override void Step6()
    {
        AnalyticsStepStarted(60);

        ClearHighlight();
        m_gameboard.LockAllCells();
        HighlightCellsNearTypeAndShowHand(PieceType.A1);
    }

    protected override void Step7()
    {

        AnalyticsStepStarted(70);

        ClearHighlight();
        m_gameboard.LockAllCells();
        HighlightCellsNearTypeAndShowHand(PieceType.A1);
    }

    protected override void Step8()
    {
        AnalyticsStepStarted(80);

        m_gameboardRenderer.TutorialCellsController.ClearAllTutorialCells();
        m_tutorialHandController.Disable();
        // Last step: after it the tutorial reports that it is no longer working.
        this.IsWorks = false;
    }
}
