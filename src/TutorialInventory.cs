/*
 * Runs the inventory tutorial stage, driven by shop animation events. The constructor disables the
 * hand, hides storage, blocks respawn touches and locks all cells. It then shows a dialog whose
 * finish callback, HighlightShopBtn, grants a crystal and points an arrow at the shop button.
 * Until a levitation starts, Showing, Showed and Hiding restrict the shop, point the hand from
 * ShopItem1 to cell (2, 3), or restore the arrow. After a levitation starts, the next Hided event
 * restores touch, storage, scroll and cells and unsubscribes. Destroy takes the crystal back
 * unless the stage was completed or Step1 cleared the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.EventHandling.Events;
using Logger = Sellevo.Core.Logger;

public class TutorialInventory : TutorialGeneric
{
    #region Fields

    /// <summary>
    /// Replaced with a new arrow on every HighlightShopBtn call; it is hidden when the shop starts
    /// showing and when a levitation starts.
    /// </summary>
    private TutorialArrow m_tutorialArrow;
    /// <summary>
    /// Cached on the first Showing event; it stays null unless the scene has exactly one
    /// ScrollRect, and then every scroll toggle here is skipped.
    /// </summary>
    private ScrollRect m_scroll;

    /// <summary>
    /// Set once a levitation starts; from then on, the shop handler ignores every action except
    /// Hided.
    /// </summary>
    private bool isCompleted;
    private ChangeStateBottomPanel m_panelController;
    /// <summary>
    /// True while a crystal granted by HighlightShopBtn is still owed back.
    /// </summary>
    private bool crystalAdded;

    #endregion


    public TutorialInventory(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor)
        : base("inventory", gameboard, gameboardRenderer, logicProcessor)
    {
        m_tutorialHandController.Disable();
        m_storage.gameObject.SetActive(false);
        m_respawn.IsTouchEnabled = false;
        m_gameboard.LockAllCells();

        m_panelController = UnityEngine.Object.FindObjectOfType<ChangeStateBottomPanel>();

        EventDispatcher.Instance.AddListener<ShopAnimationActionEvent>(OnShopAnimationActionEvent);
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
        // HighlightShopBtn runs as the dialog's finish callback, so the crystal and arrow appear
        // only after this first line is dismissed.
        ShowBober(new List<string> { Localizator.Instance.Get("tutorial.inventory.1-1") }, HighlightShopBtn, TextBoberEnum.Robin, Direction.Left, DialogState.EndHideAnimation);
    }

    #region Destructor

    /// <summary>
    /// If the stage is not completed, it takes back the crystal granted by
    /// HighlightShopBtn. It runs when Destroy is called.
    /// </summary>
    private void RollbackCrystal()
    {
        var completed = LevelsController.Instance.IsStageCompleted(GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);
        // Both conditions must hold: a completed stage keeps the crystal, and a flag cleared by
        // Step1 or an earlier rollback prevents a second subtraction.
        if (!completed && crystalAdded)
        {
            CurrencyHelper.SubstractResource(CurrencyType.PgotCrystal, 1);
            crystalAdded = false;
        }
    }

    #endregion



    #region Event Handling
    #region On MoveMadeEvent
    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        if (e.LevitationStarted)
        {
            m_tutorialArrow.Hide();
            isCompleted = true;
        }

        // The close button hidden by PrepareShopForTutorial comes back only when the levitated
        // piece is placed; this listener then removes itself.
        if (e.PiecePlacedFromLevitation)
        {
            EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
            EventDispatcher.Instance.Raise(new ToggleShopCloseButtonEvent() { IsEnabled = true });
        }
    }
    #endregion On MoveMadeEvent

    public override void Destroy()
    {
        base.Destroy();
        // The rollback runs after base.Destroy but before the listeners are removed.
        RollbackCrystal();
        EventDispatcher.Instance.RemoveListener<ShopAnimationActionEvent>(OnShopAnimationActionEvent);
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
    }

    #region On OnShopAnimationActionEvent
    private void OnShopAnimationActionEvent(ShopAnimationActionEvent e)
    {
        if (!isCompleted)
        {
            switch (e.Action)
            {
                case ShopAnimationAction.Unknown:
                    break;
                case ShopAnimationAction.Showing:
                {
                    m_tutorialArrow.Hide();
                    PrepareShopForTutorial();
                    break;
                }
                case ShopAnimationAction.Showed:
                {
                    HighlightFirstSlot();
                    break;
                }
                case ShopAnimationAction.Hiding:
                {
                    // Closing the shop early brings the arrow back; HighlightShopBtn grants the
                    // crystal only once.
                    HighlightShopBtn();
                    m_tutorialHandController.Disable();
                    ClearHighlight();
                    break;
                }
                case ShopAnimationAction.Hided:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            // Only the first Hided after completion reaches here, because the listener removes
            // itself at the end of this block.
            if (e.Action == ShopAnimationAction.Hided)
            {
                m_respawn.IsTouchEnabled = true;
                m_storage.gameObject.SetActive(true);
                if (m_scroll != null)
                    m_scroll.horizontal = true;
                ClearHighlight();
                m_gameboard.UnlockAllCells();
                m_tutorialHandController.Disable();
                EventDispatcher.Instance.RemoveListener<ShopAnimationActionEvent>(OnShopAnimationActionEvent);
            }
        }
    }
    #endregion On OnShopAnimationActionEvent

    #endregion


    #region Methods

    private void PrepareShopForTutorial()
    {
        var items = UnityEngine.Object.FindObjectsOfType<ShopItem>();
        foreach (var item in items)
        {
            // Every ShopItem except the one named ShopItem1 gets UpdateGrayState(false, true),
            // which leaves a single item to pick.
            if (item.name != "ShopItem1")
            {
                item.UpdateGrayState(false, true);
            }
        }

        if (m_scroll == null)
        {
            var scorlls = UnityEngine.Object.FindObjectsOfType<ScrollRect>();
            // With zero or several ScrollRects, an error is logged and m_scroll stays null, so the
            // lookup is retried on the next Showing event.
            if (scorlls.Length != 1)
            {
                Logger.LogError("This method expect only one scroll on the scene. Update it!");
            }
            else
            {
                m_scroll = scorlls[0];
            }
        }

        if (m_scroll != null)
        {
            m_scroll.horizontal = false;
        }

        EventDispatcher.Instance.Raise(new ToggleShopCloseButtonEvent { IsEnabled = false });
    }

    /// <summary>
    /// Grants one crystal once and records it, so Destroy can take it back if the stage is not
    /// finished.
    /// </summary>
    private void HighlightShopBtn()
    {
        if (!crystalAdded)
        {
            CurrencyHelper.AddResource(CurrencyType.PgotCrystal, 1);
            crystalAdded = true;
        }
        // Objects are found by the scene names CanvasUI and ButtonShop; the arrow sits 27 units
        // below the button and is rotated 100° about z.
        var canvase = GameObject.Find("CanvasUI").transform;
        var shopBtnTrans = GameObject.Find("ButtonShop").transform;
        m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, shopBtnTrans, new Vector2(0, -27), canvase);
        m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 100));
    }

    private void HighlightFirstSlot()
    {
        var trans = GameObject.Find("ShopItem1").transform;
        // The hand is activated first, because ShowHand and HideHand do nothing while its object
        // is inactive.
        m_tutorialHandController.Enable();

        // The hand's start point is the world position of ShopItem1, so the loop runs from that
        // item toward the pointed cell.
        m_tutorialHandController.StartPoint = trans.position;
        HighlightAndPointCell(new CellPoint(2, 3));
    }
    #endregion

    /// <summary>
    /// Resets crystalAdded, so Destroy will not take back a crystal that was already granted.
    /// </summary>
    protected override void Step1()
    {
        crystalAdded = false;
        ClearHighlight();
        // Also undoes what the constructor and the shop handler set up: it unlocks cells, disables
        // the hand, frees the scroll and hides the shop through the bottom panel.
        m_gameboard.UnlockAllCells();
        m_tutorialHandController.Disable();

        if (m_scroll != null)
            m_scroll.horizontal = true;
        m_panelController.OnHideShop();
    }
}
