/*
 * Guides the player to buy a crystal booster on a level where the PgotCrystal inventory starts
 * empty. The constructor subscribes to moves and resource updates only in that empty case. After
 * each move, CheckSituationOnTheField asks GetListMatchCells whether a free cell would match a
 * crystal; if so, StartTutorialBuyBooster locks the board and points an arrow at the inventory.
 * Opening the shop hands control to OnDialogChangedStateEvent, which restores the board, points at
 * the shop's button and re-arms the prompt on close or Escape. Gaining one crystal runs a timed
 * sequence that highlights the match cells and selects the crystal from inventory, while gaining
 * three or more just unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;

// Buy booster tutorial

public class TutorialBuyBooster : TutorialGeneric
{

    /// <summary>
    /// The PgotCrystal inventory item: its AvailableCount decides whether the tutorial arms at all,
    /// and its transform anchors both arrows.
    /// </summary>
    private InventoryItem m_inventory;
    private List<SpriteRenderer> m_inventoryRenderers;
    /// <summary>
    /// Holds whichever arrow was created last, so every Hide call targets the newest one; it stays
    /// null until the first arrow is made.
    /// </summary>
    private TutorialArrow m_tutorialArrow;

    /// <summary>
    /// True from StartTutorialBuyBooster until the dialog handler restores the board;
    /// TutorialController reads it to decide whether the shop is locked.
    /// </summary>
    public bool IsActive { get; set; }

    public TutorialBuyBooster(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor)
        : base("TutorialBuyBooster", gameboard, gameboardRenderer, logicProcessor)
    {
        m_inventory = m_gameboard.GetInventoryItem(CurrencyType.PgotCrystal);

        m_inventoryRenderers = m_inventory.GetComponentsInChildren<SpriteRenderer>().ToList();

        // Listeners are added only when the player owns no crystals as the tutorial is built; with
        // one or more, no listeners are ever added and the tutorial stays idle for the whole
        // level.
        if (m_inventory.AvailableCount == 0)
        {
            EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
            EventDispatcher.Instance.AddListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Low);
        }
    }

    /// <summary>
    /// Drops the move, dialog and back-button listeners but keeps the resource listener, so a later
    /// crystal gain can still be handled.
    /// </summary>
    private void UnsubscribeEventsAndStopFirstPartTutorial()
    {
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
        EventDispatcher.Instance.RemoveListener<DialogChangedStateEvent>(OnDialogChangedStateEvent);
        EventDispatcher.Instance.RemoveListener<HardwareButtonEvent>(OnBackBtnClick);
    }

    public override void Destroy()
    {
        base.Destroy();
        UnsubscribeEventsAndStopFirstPartTutorial();
        // The resource listener is removed separately because
        // UnsubscribeEventsAndStopFirstPartTutorial leaves it in place.
        EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Low);
    }

    public void OnResourceCollectedEvent(UpdateResourceValueEvent e)
    {
        // Cases by crystal delta: 3 or more stops all listening, exactly 1 starts the guided
        // placement below, and 2, 0, negative values or other currencies are ignored and leave the
        // listener armed.
        if (e.Currency == CurrencyType.PgotCrystal && e.Delta >= 3)
        {
            UnsubscribeEventsAndStopFirstPartTutorial();
            EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Low);
        }
        else
            if (e.Currency == CurrencyType.PgotCrystal && e.Delta == 1)
            {
                // This is the same free-cell match list the trigger uses; if it is empty, the
                // assert reports it and the sequence is skipped, but the tutorial still shuts down
                // below.
                var listMatches = GetListMatchCells();
                Sellevo.Core.Logger.Assert(listMatches.Count > 0, "TutorialBuyBooster::OnResourceCollectedEvent() - listMatches.Count == 0");

                if (listMatches.Count > 0)
                {
                    m_inventory.ToggleIndicator(false);

                    // Special case: needed for force start swap crystal animation.
                    m_respawn.IsTouchEnabled = false;
                    m_storage.IsTouchEnabled = false;

                    m_gameboard.LockAllCells();

                    // Timeline from now: at 3 s the match cells are highlighted and unlocked and
                    // the arrow appears; at 5 s the inventory selection event is raised; at 9 s (3
                    // s plus the inner 6 s) touch, the indicator and all cells are restored and
                    // the arrow is hidden.
                    DOTween.Sequence()
                        .AppendInterval(3f)
                        .AppendCallback
                        (
                            () =>
                            {
                                var crystalPosition = m_inventory.transform;

                                foreach (var cell in listMatches)
                                {
                                    // Cells filled during the 3 s since the list was built are
                                    // skipped, so only cells that are still free get highlighted
                                    // and unlocked.
                                    if (m_gameboard.GetPieceAtCell(cell) != PieceType.Free)
                                    {
                                        continue;
                                    }
                                    m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(cell);
                                    m_gameboard.UnlockCell(cell);
                                }

                                // Create tutorial arrow and point to inventory
                                m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, crystalPosition, new Vector2(0f, -50f), crystalPosition);
                                // Flips the arrow, created with Direction.Up, by 180 degrees
                                // around Z.
                                m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));

                                DOTween.Sequence()
                                .AppendInterval(6f)
                                .AppendCallback
                                (
                                    () =>
                                    {
                                        m_respawn.IsTouchEnabled = true;
                                        m_storage.IsTouchEnabled = true;
                                        m_inventory.ToggleIndicator(true);
                                        m_gameboard.UnlockAllCells();
                                        m_tutorialArrow.Hide();
                                    }
                                );

                            }
                        )
                        .AppendInterval(2f)
                        .AppendCallback
                        (
                            () =>
                            {
                                // Raised 2 s after the highlight callback, 5 s after the crystal
                                // was gained, naming the inventory as drag source and identifying
                                // the region by the crystal item's Tag.
                                EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent {Source = PieceDragSource.Inventory, Tag= m_inventory.Tag});
                            }
                        );
                }
                // Runs whether or not a match was found, so a one-crystal gain always ends the
                // tutorial and stops further resource handling.
                IsWorks = false;
                EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Low);
            }
    }


    /// <summary>
    /// Each move rechecks the board; this listener stays until a gain of three or more crystals or
    /// the shop's hide animation removes it.
    /// </summary>
    public void OnMoveMadeEvent(MoveMadeEvent e)
    {
        CheckSituationOnTheField();
    }

    /// <summary>
    /// Returns free cells where placing a crystal yields a match whose best piece is PieceType.A3.
    /// The first scan only establishes that at least two A3 pieces exist; with 0 or 1 the result is
    /// empty and the logic processor is never queried.
    /// </summary>
    private List<CellPoint> GetListMatchCells()
    {
        int crystalCount = 0;
        bool breakLoop = false;
        // Example: with A3 pieces at (0,4) and (2,1), the count reaches 2 at (2,1); the inner
        // break ends column 2, and the flag stops the outer loop before column 3.
        for (int i = 0; i < m_gameboard.Settings.FieldWidth; i++)
        {
            // Break loop for to optimize.
            if (breakLoop)
            {
                break;
            }
            for (int j = 0; j < m_gameboard.Settings.FieldHeight; j++)
            {
                var piece = m_gameboard.GetPieceAtCell(new CellPoint(i, j));
                if (piece == PieceType.A3)
                {
                    crystalCount++;
                }
                // Optimize for more than 2 crystals.
                if (crystalCount == 2)
                {
                    breakLoop = true;
                    break;
                }
            }
        }

        var crystalCells = new List<CellPoint>();
        // The second scan visits every cell, making up to width times height pairs of calls into
        // the logic processor.
        if (crystalCount >= 2)
        {
            for (int i = 0; i < m_gameboard.Settings.FieldWidth; i++)
            {
                for (int j = 0; j < m_gameboard.Settings.FieldHeight; j++)
                {
                    var point = new CellPoint(i, j);

                    // Cells where a crystal can make a match.
                    if (m_logicProcessor.IsCanMatchUsingCrystalAtPoint(point, null, null))
                    {
                        var bestPiece = m_logicProcessor.FindBestMatchForCrystal(point, null, null);
                        // Only Free cells are kept; Obstacle and occupied cells are excluded even
                        // when the logic processor reports a match there.
                        if (bestPiece == PieceType.A3 &&
                        m_gameboard.GetPieceAtCell(point) == PieceType.Free)
                        {
                            crystalCells.Add(point);
                        }
                    }
                }
            }
        }

        return crystalCells;
    }

    /// <summary>
    /// Called after each move through OnMoveMadeEvent.
    /// </summary>
    private void CheckSituationOnTheField()
    {
        // Show tutorial only when inventory is empty.
        if (m_inventory.AvailableCount > 0)
        {
            return;
        }

        // Show the tutorial when the condition is triggered.
        if (GetListMatchCells().Count > 0)
        {
            StartTutorialBuyBooster();
        }
    }


    /// <summary>
    /// Sets up the prompt: it hides the saw and John inventories, blocks respawn, storage and board
    /// input, and lets the crystal inventory open the shop. The dialog listener and the arrow are
    /// created only once the bober dialog reaches EndHideAnimation. The shop's close button and
    /// Escape also re-enter this method to prompt again.
    /// </summary>
    private void StartTutorialBuyBooster()
    {
        AnalyticsStepStarted(10);

        IsActive = true;
        ToggleInventory(CurrencyType.PgotSaw, false);
        ToggleInventory(CurrencyType.PgotJohn, false);

        // Hide gameboard touching scripts.
        m_respawn.IsTouchEnabled = false;
        m_storage.IsTouchEnabled = false;
        m_gameboard.LockAllCells();
        m_inventory.IsForceAllowCreateCrystalShopForTutorial = true;

        // Create Bober (shop = inventory)
        var boberText = new List<string>
        {
            Localizator.Instance.Get("tutorial.booster.buy")
        };

        ShowBober(boberText,
              new UnityAction(() =>
              {
                  // Subscribing here, after the bober has finished hiding, keeps dialog events
                  // raised before that point out of OnDialogChangedStateEvent.
                  EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(OnDialogChangedStateEvent);

                  // Create tutorial arrow and point to inventory
                  var crystalPosition = m_inventory.transform;
                  // Offset (-40, -50) from the inventory, unlike the (0, -50) used by the
                  // one-crystal sequence.
                  m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, crystalPosition, new Vector2(-40f, -50f), crystalPosition);
                  m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
              }
            ),
            TextBoberEnum.Robin,
            Direction.Right,
            DialogState.EndHideAnimation);
    }

    /// <summary>
    /// Subscribed when the shop opens; only Escape re-runs the prompt, and any other hardware key
    /// is ignored.
    /// </summary>
    private void OnBackBtnClick(HardwareButtonEvent e)
    {
        if (e.KeyCode != KeyCode.Escape)
        {
            return;
        }
        StartTutorialBuyBooster();
    }

    /// <summary>
    /// Handles dialogs by type: the shop gets its own show and hide handling, message boxes and
    /// level-failed dialogs are ignored, and any other dialog hides the arrow and ends the prompt,
    /// whatever state it reports.
    /// </summary>
    public void OnDialogChangedStateEvent(DialogChangedStateEvent e)
    {
        var shopDialog = e.Self as DialogShop;
        var messageBox = e.Self as DialogMessageBox;
        var levelFailed = e.Self as DialogLevelFailed;

        // Undoes everything StartTutorialBuyBooster disabled and clears IsActive, which also makes
        // IsLockShop stop locking the shop.
        UnityAction finishTutorialAction = () =>
        {
            IsActive = false;

            // Show gameboard touching scripts.
            m_respawn.IsTouchEnabled = true;
            m_storage.IsTouchEnabled = true;
            m_gameboard.UnlockAllCells();
            m_inventory.IsForceAllowCreateCrystalShopForTutorial = false;
            ToggleInventory(CurrencyType.PgotSaw, true);
            ToggleInventory(CurrencyType.PgotJohn, true);
        };

        if (shopDialog != null)
        {
            // As the shop opens, the board is restored and the arrow moves to the shop's button at
            // index 0, using the shop canvas's sorting order. Closing through that button or
            // Escape calls StartTutorialBuyBooster again, so leaving without buying brings the
            // prompt back.
            if (e.Self.CurrentDialogState == DialogState.StartShowAnimation)
            {
                AnalyticsStepStarted(20);
                Sellevo.Core.Logger.Assert(m_tutorialArrow != null, "TutorialBuyBooster::OnDialogChangedStateEvent() - m_tutorialArrow = null");
                if (m_tutorialArrow != null)
                {
                    m_tutorialArrow.Hide();
                }

                // Create new tutorial arrow and point to button close
                finishTutorialAction();
                m_tutorialArrow = shopDialog.CreateArrowToButton(0, shopDialog.DialogCanvas.sortingOrder);
                DialogGenericHelper.AddCallbackOnCloseButton<DialogShop>(shopDialog, StartTutorialBuyBooster);

                EventDispatcher.Instance.AddListener<HardwareButtonEvent>(OnBackBtnClick);
            }

            // When the shop starts hiding, the arrow is hidden and the move, dialog and
            // back-button listeners are dropped.
            if (e.Self.CurrentDialogState == DialogState.StartHideAnimation)
            {
                AnalyticsStepStarted(30);
                if (m_tutorialArrow != null)
                {
                    m_tutorialArrow.Hide();
                }
                UnsubscribeEventsAndStopFirstPartTutorial();
            }
        }
        else if (messageBox != null || levelFailed != null)
        {
            // Nothing to do
        }
        else
        {
            if (m_tutorialArrow != null)
            {
                m_tutorialArrow.Hide();
            }
            finishTutorialAction();
        }
    }
}
