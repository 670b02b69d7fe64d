/*
 * Runs the chest tutorial. The constructor hides storage and the three inventory items, locks the
 * board, adds a permanent SkipLevitation step flag and shows a bober whose hide leads into Step1.
 * Steps 1 and 2 point the hand at two cells, Step3 swaps the hand for an arrow and hides the
 * respawn, and Step4 brings back the inventory items. Meanwhile OnPieceReleaseEvent waits for an
 * opened chest at the released cell before lifting the flag and restoring respawn, storage and the
 * shop button.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// Chest tutorial
public class TutorialChest : TutorialGeneric
{
    private TutorialArrow m_tutorialArrow;

    public TutorialChest(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor)
        : base("chest", gameboard, gameboardRenderer, logicProcessor)
    {
        SetHandStartToRespawn();
        m_tutorialHandController.Disable();
        m_storage.gameObject.SetActive(false);
        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotSaw);
        HideInventoryItem(CurrencyType.PgotJohn);
        m_gameboard.LockAllCells();
    
        var boberText = new List<string>
        {
            Localizator.Instance.Get("tutorial.chest.1-1")
        };

        ShowBober(boberText, NextStep, TextBoberEnum.Robin, Direction.Left,
                  DialogState.EndHideAnimation);
        
        // Being permanent, the flag stays through every logic step until OnPieceReleaseEvent
        // removes it once the chest is open.
        m_gameboard.LogicProcessor.AddPermanentStepFlag(StepFlags.SkipLevitation);
        
        EventDispatcher.Instance.AddListener<PieceReleaseEvent>(OnPieceReleaseEvent, ListnerPriority.High);

    }

    public override void Destroy()
    {
        base.Destroy();
        EventDispatcher.Instance.RemoveListener<PieceReleaseEvent>(OnPieceReleaseEvent, ListnerPriority.High);
    }

    private void OnPieceReleaseEvent(PieceReleaseEvent e)
    {
        var piece = m_gameboard.GetPieceAtCell(e.Point);
        var pc = PieceFactory.Instance.GetPieceAsPiece(piece);

        // Only Growing pieces are checked; the soul at the released point is cast to ChestSoul and
        // must report IsOpened before the board is handed back.
        if (pc.Behaviour == PieceBehaviour.Growing)
        {
            var csoul = (ChestSoul)m_gameboard.GetSoulsDictionaryClone()[e.Point];
            if (csoul !=null && csoul.IsOpened())
            {
                m_gameboard.LogicProcessor.RemovePermanentStepFlag(StepFlags.SkipLevitation);
                
                // The arrow hidden here is the one created in Step3.
                m_tutorialArrow.Hide();
                m_respawn.gameObject.SetActive(true);
                m_storage.gameObject.SetActive(true);
                ShowShopButton();
            }
        }
    }

    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        m_tutorialHandController.Enable();
        HighlightAndPointCell(new CellPoint(2, 2));
    }   
    
    protected override void Step2()
    {
        AnalyticsStepStarted(20);
        m_gameboard.LockAllCells();
        ClearHighlight();
        m_tutorialHandController.Disable();

        // A one-second pause separates clearing the first highlight from re-enabling the hand on
        // (1, 3).
        DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
        {
            m_tutorialHandController.Enable();
            HighlightAndPointCell(new CellPoint(1, 3));
        });        
    }
    
    protected override void Step3()
    {
        AnalyticsStepStarted(30);
        m_gameboard.LockAllCells();
        Vector2 start = m_gameboardRenderer.GetCellWorldPositionInUnits(new CellPoint(1, 2));

        // The arrow is parented to the scene object named CanvasUI, found by name each time Step3
        // runs, and offset (0, -42) from cell (1, 2).
        var parent = GameObject.Find("CanvasUI").transform;
        m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, start, new Vector2(0, -42), parent);        
        
        m_tutorialHandController.Disable();                
        m_respawn.gameObject.SetActive(false);                                              
    }

    protected override void Step4()
    {     
        AnalyticsStepStarted(40);
        ShowInventoryItem(CurrencyType.PgotCrystal);
        ShowInventoryItem(CurrencyType.PgotSaw);
        ShowInventoryItem(CurrencyType.PgotJohn);
        // Storage and respawn are not restored here; that happens in OnPieceReleaseEvent once the
        // chest is seen open.
        IsWorks = false;
    }    
}
