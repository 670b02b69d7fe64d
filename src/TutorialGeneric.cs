/*
 * Base for step-based tutorials. The constructor finds the respawn, storage, helipad and Root in
 * the scene, creates a hidden pointing hand under Root, and subscribes to moves and bubble closes.
 * A move that does not start levitation, or a bubble close at step 0 or with ForceNextStep,
 * advances m_step and runs the matching virtual Step method. Any step past 14 goes to DefaultStep,
 * which clears IsWorks. Subclasses build their steps from shared helpers that lock, unlock and
 * highlight cells, aim the hand, show delayed bubbles, toggle inventory items and report analytics
 * start and success events. Destroy must be called to unsubscribe.
 */
using DG.Tweening;
using Sellevo.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TutorialGeneric
{
    protected GameBoard m_gameboard;
    protected GameBoardRenderer m_gameboardRenderer;
    protected LogicProcessor m_logicProcessor;
    protected GameObject m_root;
    protected TutorialHandController m_tutorialHandController;
    protected Respawn m_respawn;
    protected Storage m_storage;
    protected Helipad m_helipad;
    /// <summary>
    /// Current step. It stays 0 until the first NextStep, which runs Step1.
    /// </summary>
    protected int m_step;

    private string m_name;
    /// <summary>
    /// Step last reported to analytics. 0 means none has started, so no completion event is sent
    /// for it.
    /// </summary>
    private int m_analyticsStep;

    protected TutorialGeneric(string name, GameBoard gameboard,
                              GameBoardRenderer gameboardRenderer,
                              LogicProcessor logicProcessor)
    {
        // Paired with the Dtor call in the finalizer.
        LeakWatcher.Instance.Ctor(this);

        m_name = name;

        m_gameboard = gameboard;
        m_gameboardRenderer = gameboardRenderer;
        m_logicProcessor    = logicProcessor;

        // Any of these lookups can find nothing. The storage and helipad are null-checked in their
        // helpers; the respawn and Root are used without a check.
        m_respawn = GameObject.FindObjectOfType<Respawn>();
        m_storage = GameObject.FindObjectOfType<Storage>();
        m_helipad = GameObject.FindObjectOfType<Helipad>();
        m_root = GameObject.Find("Root");
        // создаем указку
        var handTemplate = ResourcesManager.Instance.Load<GameObject>("Tutorial/TutorialHand");
        var handObject = UnityEngine.Object.Instantiate<GameObject>(handTemplate);
        // The hand is parented under Root and stays hidden until a step shows it.
        handObject.transform.parent = m_root.transform;
        m_tutorialHandController = handObject.GetComponent<TutorialHandController>();
        m_tutorialHandController.Disable();

        // Both listeners stay registered until Destroy, so a subclass that overrides Destroy must
        // call base.Destroy.
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener<TutorialBoberClosedEvent>(OnTutorialBoberClosedEvent, ListnerPriority.Normal);
        IsWorks = true;

    }

    public int GetStep()
    {
        return m_step;
    }

    /// <summary>
    /// Sets the counter without running a step. The next NextStep runs newStep + 1; for example,
    /// SetStep(3) followed by a move runs Step4.
    /// </summary>
    public void SetStep(int newStep)
    {
        m_step = newStep;
    }

    public bool IsWorks { get; set; }
    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        // Moves that start levitation do not advance the tutorial.
        if (e.LevitationStarted)
            return;

        NextStep();
    }

    private void OnTutorialBoberClosedEvent(TutorialBoberClosedEvent e)
    {
        // At step 0 any closed bubble starts Step1; after that, only a close with ForceNextStep
        // advances.
        if (m_step == 0 || e.ForceNextStep)
            NextStep();
    }

    public virtual void Destroy()
    {
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
        EventDispatcher.Instance.RemoveListener<TutorialBoberClosedEvent>(OnTutorialBoberClosedEvent);
    }

    ~TutorialGeneric()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    protected void NextStep()
    {
        // The counter is incremented before dispatch, so the step just entered is the one run.
        // From 0 the first call runs Step1; from 14 the next call reaches 15, which falls to
        // DefaultStep and clears IsWorks.
        ++m_step;

        Logger.LogFormat("Tutorial: NextStep(). Current step: {0}", m_step);

        switch (m_step)
        {
            case 1:
                Step1();
                break;
            case 2:
                Step2();
                break;
            case 3:
                Step3();
                break;
            case 4:
                Step4();
                break;
            case 5:
                Step5();
                break;
            case 6:
                Step6();
                break;
            case 7:
                Step7();
                break;
            case 8:
                Step8();
                break;
            case 9:
                Step9();
                break;
            case 10:
                Step10();
                break;
            case 11:
                Step11();
                break;
            case 12:
                Step12();
                break;
            case 13:
                Step13();
                break;
            case 14:
                Step14();
                break;
            default:
                DefaultStep();
                break;
            
        }
    }

    #region Common Methods

    protected void ToggleInventory(CurrencyType type, bool toggle)
    {
        // A missing item is asserted and then skipped; otherwise the indicator and touch are set
        // together.
        var item = m_gameboard.GetInventoryItem(type);
        Logger.Assert(item != null, "TutorialGeneric::TogleInventory() - item = null, type = " + type);
        if (item != null)
        {
            item.ToggleIndicator(toggle);
            item.IsTouchEnabled = toggle;
        }
    }

    protected void CreateNewPieceInInventory(PieceType type)
    {
        // The piece is requested through UpdateRespawnPieceEvent for the given type, with
        // PreserveQueue set.
        EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent()
        {
            PieceType = type,
            PreserveQueue = true
        });
    }

    protected void DestroyStorageAndHelipad()
    {
        DestroyStorage();
        DestroyHelipad();
    }

    protected void DestroyStorage()
    {
        // The storage is only deactivated, while the helipad is destroyed.
        if (m_storage != null)
            m_storage.gameObject.SetActive(false);
    }
    protected void DestroyHelipad()
    {
        if (m_helipad != null)
            GameObject.Destroy(m_helipad.gameObject);
    }

    protected void HideShopButton()
    {
        EventDispatcher.Instance.Raise(new ToggleShopButtonEvent()
        {
            Enabled = false
        });
    }

    protected void ShowShopButton()
    {
        EventDispatcher.Instance.Raise(new ToggleShopButtonEvent { Enabled = true });
    }
    protected void HideInventoryItem(CurrencyType type, UnityAction onComplete = null)
    {
        // Needs at least one item of the type, and only the first one is hidden. onComplete runs
        // 0.1 s later through a tween sequence.
        var items = m_gameboard.GetInventoryItems(type);
        items[0].gameObject.SetActive(false);
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);

        seq.AppendCallback(() =>
        {
            if (onComplete != null)
                onComplete();
        });
    }

    protected void ShowInventoryItem(CurrencyType type, UnityAction onComplete = null)
    {
        var items = m_gameboard.GetInventoryItems(type);
        var inventoryItem = items[0];
        // Shows only the first item of the type, with SetToggle(true, true); onComplete fires 0.1
        // s later.
        inventoryItem.gameObject.SetActive(true);
        inventoryItem.SetToggle(true, true);

        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);

        seq.AppendCallback(() =>
        {
            if (onComplete != null)
                onComplete();
        });

    }
    protected void ToggleInventoryItemsByTypeInventory(CurrencyType type, InventoryType inventoryType, bool enable, UnityAction onComplete = null)
    {
        var items = m_gameboard.GetInventoryItems(type);
        foreach (var item in items)
        {
            // Only items of the requested currency that still have stock change. An item with
            // AvailableCount 0 keeps its state. onComplete runs after 0.1 s whatever was toggled.
            bool toggle = item.CurrencyType == type;

            if (item.AvailableCount <= 0) // если айтем кончился, нам не надо его трогать
                toggle = false;

            if (toggle)
            {
                item.gameObject.SetActive(enable);
                item.SetToggle(enable, true);
            }
        }

        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);

        seq.AppendCallback(() =>
        {
            if (onComplete != null)
                onComplete();
        });
    }



    #endregion
    #region Step Functions

    /// <summary>
    /// Empty hooks. A subclass overrides the steps it uses; steps it leaves alone do nothing when
    /// reached.
    /// </summary>
    protected virtual void Step1()
    {
    }

    protected virtual void Step2()
    {
    }

    protected virtual void Step3()
    {
    }

    protected virtual void Step4()
    {
    }

    protected virtual void Step5()
    {
    }

    protected virtual void Step6()
    {
    }

    protected virtual void Step7()
    {
    }

    protected virtual void Step8()
    {
    }

    protected virtual void Step9()
    {
    }

    protected virtual void Step10()
    {
    }

    protected virtual void Step11()
    {
    }

    protected virtual void Step12()
    {
    }

    protected virtual void Step13()
    {
    }

    protected virtual void Step14()
    {
    }

    /// <summary>
    /// Reached for any step outside 1 to 14; marks the tutorial as no longer working.
    /// </summary>
    protected virtual void DefaultStep()
    {
        IsWorks = false;
    }

    #endregion

    #region Helper Functions

    protected void SetHandStartToRespawn()
    {
        m_tutorialHandController.StartPoint = m_respawn.transform.position;
    }

    protected void SetHandStartToStorge()
    {
        // Requires a storage in the scene.
        Logger.Assert(m_storage!=null, "TutorialGeneric::SetHandStartToStorge() - m_storage = null");
        m_tutorialHandController.StartPoint = m_storage.transform.position;
    }

    protected void SetHandStartToInventory(CurrencyType type)
    {
        var itenm = m_gameboard.GetInventoryItem(type);
        m_tutorialHandController.StartPoint = itenm.transform.position;
    }

    /// <summary>
    /// Adds to the current highlight and unlock state, so callers lock the board and clear
    /// highlights first.
    /// </summary>
    protected void HighlightAndPointCell(CellPoint point)
    {
        m_gameboard.UnlockCell(point);
        m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(point);
        PointHandToCell(point);
    }

	protected void PointHandToCell(CellPoint point)
	{
		m_tutorialHandController.FinishPoint = m_gameboardRenderer.GetCellWorldPositionInUnits(point);
		m_tutorialHandController.ShowHand();
	}

    protected void PointHandToStorage()
    {
        m_tutorialHandController.FinishPoint = m_storage.transform.position;
        m_tutorialHandController.ShowHand();
    }

    protected void HighlightFreeCellsNearPoint(CellPoint p)
    {
        // Clears all highlights before unlocking the free neighbours of p; locking the other cells
        // is left to the caller.
        m_gameboardRenderer.TutorialCellsController.ClearAllTutorialCells();
        var list = m_logicProcessor.FindFreeCellsNearPoint(p);
        foreach(var point in list)
        {
            m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(point);
            m_gameboard.UnlockCell(point);
        }
    }

    protected void ClearHighlight()
    {
        m_gameboardRenderer.TutorialCellsController.ClearAllTutorialCells();
    }

    protected void HighlightCellsNearTypeAndShowHand(PieceType type, CellPoint? handTarget = null)
    {
        // Highlights and unlocks every free cell beside every piece of the type. The hand goes to
        // handTarget when given, otherwise to the first free cell found, so without a target at
        // least one such cell must exist.
        var points = m_logicProcessor.FindAllCellWithObjectOfType(type);
        CellPoint? firstPoint = null;
        foreach (var point in points)
        {
            var list = m_logicProcessor.FindFreeCellsNearPoint(point);
            foreach (var p in list)
            {
                if (!firstPoint.HasValue)
                    firstPoint = p;
                m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(p);
                m_gameboard.UnlockCell(p);
            }
        }

        m_tutorialHandController.FinishPoint = handTarget.HasValue 
            ? m_gameboardRenderer.GetCellWorldPositionInUnits(handTarget.Value)
            : m_gameboardRenderer.GetCellWorldPositionInUnits(firstPoint.Value);

        m_tutorialHandController.ShowHand();
    }

    protected void HighlightCellsNearType(PieceType type)
    {
        // Same highlighting and unlocking, without moving the hand.
        var points = m_logicProcessor.FindAllCellWithObjectOfType(type);
        foreach (var point in points)
        {
            var list = m_logicProcessor.FindFreeCellsNearPoint(point);
            foreach (var p in list)
            {
                m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(p);
                m_gameboard.UnlockCell(p);
            }
        }
    }

    protected void ShowBober(int index, UnityAction closeCallback = null)
    {
        // The bubble is created 1 s later. closeCallback, if given, fires at the end of the
        // bubble's hide animation.
        var seq = DOTween.Sequence();
        seq.AppendInterval(1.0f);
        seq.OnComplete(() =>
        {
            var textBober = TutorialBober.CreateAndShow();
            textBober.AddBuble(index);
            if (closeCallback != null)
                textBober.SetCallbackOnEvent(DialogState.EndHideAnimation, (UnityAction)closeCallback);
        });
    }

    /// <summary>
    /// Forwards its arguments to ShowBoberWithDelay unchanged.
    /// </summary>
    private void CreateBober(float delay, List<string> texts, 
                             UnityAction onClose = null,
                             TextBoberEnum boberType = TextBoberEnum.Robin,
                             Direction direction = Direction.Left,
                             DialogState actionState = DialogState.EndHideAnimation)
    {
        ShowBoberWithDelay(delay, texts, onClose, boberType, direction, actionState);
    }

    protected void ShowBober(List<string> texts, UnityAction onClose = null, 
                             TextBoberEnum boberType = TextBoberEnum.Robin,
                             Direction direction = Direction.Left,
                             DialogState actionState = DialogState.EndHideAnimation)
    {
        // Uses a fixed 1 s delay, the same as ShowBober(int).
        CreateBober(1.0f, texts, onClose, boberType, direction, actionState);
    }

    protected void ShowBoberWithDelay(float delay,
                                      List<string> texts, 
                                      UnityAction onClose = null,
                                      TextBoberEnum boberType = TextBoberEnum.Robin,
                                      Direction direction = Direction.Left,
                                      DialogState actionState = DialogState.EndHideAnimation)
    {
        var seq = DOTween.Sequence();
        seq.AppendInterval(delay);// время для анимации доставки
        seq.OnComplete(() =>
        {
            // Texts are queued in list order, and onClose is bound to actionState, which defaults
            // to the end of the hide animation.
            var textBoberDef = new TextBoberDef();
            textBoberDef.Direction = direction;
            foreach (var text in texts)
                textBoberDef.AddTextToQueue(text);
            var textBober = TextBober.CreateAndShow(textBoberDef);
            textBober.SetTypeBoberAndUpdateTexture(boberType);
            if (onClose != null)
                textBober.SetCallbackOnEvent(actionState, (UnityAction)onClose);
        });

    }

    protected void ToggleAllInventories(bool isEnabled, Action onCompleted = null)
    {
        // onCompleted is attached only to the first call. All six calls wait the same 0.1 s, so it
        // fires about 0.1 s after this method is called.
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotSaw, InventoryType.Epic, isEnabled, () =>
            {
                if (onCompleted != null)
                    onCompleted();
            });
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotSaw, InventoryType.Standart, isEnabled);
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotCrystal, InventoryType.Epic, isEnabled);
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotCrystal, InventoryType.Standart, isEnabled);
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotJohn, InventoryType.Epic, isEnabled);
        ToggleInventoryItemsByTypeInventory(CurrencyType.PgotJohn, InventoryType.Standart, isEnabled);
    }

    #endregion

    #region AnalyticsTutorial

    protected void AnalyticsStepStarted(int step)
    {
        // Closes the previous step before starting the new one. Example: for name "crystal", calls
        // with 10 then 20 send Start "crystal_10", then Success "crystal_10" and Start
        // "crystal_20".
        AnalyticsStepCompleted();
        m_analyticsStep = step;
        AnalyticsController.Instance.Event
                    (AnalyticsDetails1.Progression, AnalyticsDetails2.Tutorial, AnalyticsDetails3.Start, m_name + "_" + m_analyticsStep,
                        AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy | AnalyticsSets.Progression,
                    m_analyticsStep, 0);
    }

    void AnalyticsStepCompleted()
    {
        // No completion event is sent when no step has started yet.
        if(m_analyticsStep <= 0)
            return;
        AnalyticsController.Instance.Event
                    (AnalyticsDetails1.Progression, AnalyticsDetails2.Tutorial, AnalyticsDetails3.Success, m_name + "_" + m_analyticsStep,
                        AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy | AnalyticsSets.Progression,
                    m_analyticsStep, 0);
    }

    #endregion
}
