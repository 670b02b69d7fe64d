/*
 * Scripts the John tutorial stage. The constructor subscribes to levitation start (high priority)
 * and drag drops, hides the crystal and saw inventory items, and disables the hand and storage. It
 * unblocks the first John inventory item and, from a tween callback, shows a two-line John dialog.
 * When the dialog finishes, input turns off; 0.5 s later cells lock and a Helicopter piece is
 * created. After 2.1 s more, the John item is selected and NextStep is called. Each Step method
 * reports an analytics number ten times its index, for example Step11 reports 110, and moves the
 * hand among the John item, the respawn and target cells.
 */
using Assets.Scripts.EventHandling.Events;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;

public class TutorialJohn : TutorialGeneric
{
    #region Fields

    /// <summary>
    /// Taken as the first entry returned for PgotJohn, so the board must hold at least one John
    /// item when the tutorial is built.
    /// </summary>
    private InventoryItem m_jhonInventory;

    #endregion


    public TutorialJohn(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor)
        : base("john", gameboard, gameboardRenderer, logicProcessor)
    {

        // Destroy removes this listener with the same High priority that is passed here.
        EventDispatcher.Instance.AddListener<StartPieceLevitation>(OnStartPieceLevitation, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent);

        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotSaw);

        m_tutorialHandController.Disable();
        m_storage.gameObject.SetActive(false);

        var items = m_gameboard.GetInventoryItems(CurrencyType.PgotJohn);
        m_jhonInventory = items[0];
        // The item is unblocked so the player can drag from it, and its indicator is turned off
        // for the whole tutorial.
        if (m_jhonInventory.IsBlocked)
        {
            m_jhonInventory.IsBlocked = false;
        }
        m_jhonInventory.ToggleIndicator(false);

        // The dialog is opened from a tween callback, so it appears on a later update rather than
        // inside the constructor.
        DOTween.Sequence()
            .AppendCallback(() =>
                            {
                                var texts = new List<string> { Localizator.Instance.Get("tutorial.john.1-1"), Localizator.Instance.Get("tutorial.john.1-2") };
                                UnityAction finish = () =>
                                {
                                    // Input stays off through the scripted spawn and selection;
                                    // Step1 turns it back on.
                                    InputController.Instance.InputEnabled = false;
                                    // Timeline from the dialog's finish: at 0.5 s, cells lock and
                                    // the Helicopter is created; at 2.6 s, the John item is
                                    // selected and NextStep runs.
                                    DOTween.Sequence()
                                        .AppendCallback(()
                                                        =>
                                                        {
                                                        })
                                        .AppendInterval(0.5f)
                                        .AppendCallback(()
                                                        =>
                                                        {
                                                            m_gameboard.LockAllCells();
                                                            CreateNewPieceInInventory(PieceType.Helicopter);
                                                        })
                                        .AppendInterval(2.1f)
                                        .AppendCallback(()
                                                        =>
                                                        {
                                                            EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent()
                                                            {
                                                                Source = PieceDragSource.Inventory,
                                                                Tag = m_jhonInventory.Tag
                                                            });
                                                            NextStep();

                                                        });
                                };

                                ShowBoberWithDelay(0f, texts, finish, TextBoberEnum.John, Direction.Left, DialogState.EndHideAnimation);
                            });

        m_respawn.IsTouchEnabled = false;
    }

    public override void Destroy()
    {
        base.Destroy();
        EventDispatcher.Instance.RemoveListener<StartPieceLevitation>(OnStartPieceLevitation, ListnerPriority.High);
        EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent);
    }

    #region Event Handling

    #region On PieceDragDropEvent
    private void OnPieceDragDropEvent(PieceDragDropEvent e)
    {
        // This only raises m_step: a drop from the shop before step 100 jumps it to 100, and
        // values already at or above 100 are left unchanged.
        if (e.Source.Id == PieceDragSource.Shop && m_step < 100)
            m_step = 100;
    }
    #endregion

    #endregion

    /// <summary>
    /// Clears fog at one cell, with a duration of 0 and an empty completion callback.
    /// </summary>
    private void ClearFog(CellPoint point)
    {
        var points = new List<CellPoint>();
        points.Add(point);
        m_gameboard.ClearFogAtCells(points, 0f, () =>
        {

        });
    }

    private void OnStartPieceLevitation(StartPieceLevitation e)
    {
        // The respawn object is activated as soon as a levitation starts.
        m_respawn.gameObject.SetActive(true);
    }

    #region Steps

    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        m_tutorialHandController.Enable();
        // The hand loop starts at the John inventory item and points at cell (0, 4) while the rest
        // of the board stays locked.
        m_tutorialHandController.StartPoint = m_jhonInventory.transform.position;


        m_gameboard.LockAllCells();

        HighlightAndPointCell(new CellPoint(0, 4));

        InputController.Instance.InputEnabled = true;
    }

    protected override void Step2()
    {
        AnalyticsStepStarted(20);
        m_gameboard.LockAllCells();

        ClearHighlight();
        m_tutorialHandController.StartPoint = m_respawn.transform.position;
        // The hand is hidden at once and comes back after 1 s, pointing from the respawn to cell
        // (0, 0); respawn touches are enabled only then.
        m_tutorialHandController.Disable();
        DOTween.Sequence().AppendInterval(1).AppendCallback(() =>
                                                            {
                                                                m_tutorialHandController.Enable();
                                                                HighlightAndPointCell(new CellPoint(0, 0));
                                                                m_respawn.IsTouchEnabled = true;
                                                            });
    }

    protected override void Step3()
    {
        AnalyticsStepStarted(30);
        m_gameboard.UnlockAllCells();

        ClearHighlight();
        m_tutorialHandController.Disable();
    }

    protected override void Step6()
    {
        AnalyticsStepStarted(60);

        m_gameboard.LockAllCells();
        m_respawn.IsTouchEnabled = false;
        // The two delays overlap: the hand shows at 2 s, pointing from the John item to cell (1,
        // 3), and the item is selected 0.1 s later at 2.1 s.
        DOTween.Sequence().AppendInterval(2.1f).AppendCallback(() =>
                                                               {
                                                                   EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent()
                                                                   {
                                                                       Source = PieceDragSource.Inventory,
                                                                       Tag = m_jhonInventory.Tag
                                                                   });
                                                               });
        DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                                                             {
                                                                 m_tutorialHandController.Enable();
                                                                 m_tutorialHandController.StartPoint = m_jhonInventory.transform.position;
                                                                 HighlightAndPointCell(new CellPoint(1, 3));
                                                             });
    }

    protected override void Step7()
    {
        AnalyticsStepStarted(70);
        // Fog at (5, 0) is cleared before the hand points at that same cell after a 1 s delay.
        ClearFog(new CellPoint(5, 0));

        m_tutorialHandController.StartPoint = m_respawn.transform.position;
        m_gameboard.LockAllCells();

        ClearHighlight();
        m_tutorialHandController.Disable();
        DOTween.Sequence().AppendInterval(1).AppendCallback(() =>
                                                            {
                                                                m_tutorialHandController.Enable();
                                                                HighlightAndPointCell(new CellPoint(5, 0));
                                                                m_respawn.IsTouchEnabled = true;
                                                            });
    }

    protected override void Step8()
    {
        AnalyticsStepStarted(80);
        m_gameboard.UnlockAllCells();

        ClearHighlight();
        m_tutorialHandController.Disable();

        // The shop button appears here, after cells unlock and the hand is hidden.
        ShowShopButton();
    }

    protected override void Step11()
    {
        AnalyticsStepStarted(110);
        m_respawn.IsTouchEnabled = false;

        m_gameboard.LockAllCells();
        // Same timing as Step6 with the delays written in the other order: the hand points at cell
        // (1, 5) at 2 s, and the John item is selected at 2.1 s.
        DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                                                             {
                                                                 m_tutorialHandController.StartPoint = m_jhonInventory.transform.position;
                                                                 m_tutorialHandController.Enable();
                                                                 HighlightAndPointCell(new CellPoint(1, 5));
                                                             });
        DOTween.Sequence().AppendInterval(2.1f).AppendCallback(() =>
                                                             {
                                                                 EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent()
                                                                 {
                                                                     Source = PieceDragSource.Inventory,
                                                                     Tag = m_jhonInventory.Tag
                                                                 });
                                                             });
    }

    protected override void Step12()
    {
        AnalyticsStepStarted(120);
        ClearFog(new CellPoint(4, 4));

        m_gameboard.LockAllCells();

        ClearHighlight();
        m_tutorialHandController.Disable();
        DOTween.Sequence().AppendInterval(1).AppendCallback(() =>
                                                            {
                                                                // Unlike Step7, this step sets the start point
                                                                // inside the delayed callback, just before Enable,
                                                                // so the respawn position is read after the 1 s
                                                                // delay.
                                                                m_tutorialHandController.StartPoint = m_respawn.transform.position;
                                                                m_tutorialHandController.Enable();
                                                                HighlightAndPointCell(new CellPoint(4, 4));
                                                                m_respawn.IsTouchEnabled = true;
                                                            });
    }

    protected override void Step13()
    {
        AnalyticsStepStarted(130);
        m_gameboard.UnlockAllCells();

        ClearHighlight();
        m_tutorialHandController.Disable();
        m_respawn.gameObject.SetActive(true);
        m_storage.gameObject.SetActive(true);

        // Only the Storage regions are turned back on, with animation, and
        // ToggleAllInventories(true) then enables all inventories.
        EventDispatcher.Instance.Raise(new ToggleRegionsForPieceEvent()
        {
            Animated = true,
            Enabled = true,
            Sources = new HashSet<PieceDragSource> { PieceDragSource.Storage }
        });
        ToggleAllInventories(true);

        // Setting m_step to 100 matches the jump made by a shop drop; the crystal and saw items
        // hidden in the constructor come back, and IsWorks is set to false.
        m_step = 100;

        ShowInventoryItem(CurrencyType.PgotCrystal);
        ShowInventoryItem(CurrencyType.PgotSaw);
        IsWorks = false;
    }
    #endregion
}
