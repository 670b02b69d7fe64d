/*
 * Walks through the cloud tutorial: two bober dialogs in a row, one pointed cell, then a full
 * restore. The constructor hides storage and inventories and locks the board. CreateBober1 waits
 * 0.5 s and its dialog chains to CreateBober2; the second dialog, at EndHideAnimation, waits 0.2 s
 * before NextStep starts Step1. Step2 undoes all the hiding done by the constructor and clears
 * IsWorks.
 */
using System.Collections.Generic;
using DG.Tweening;

// Cloud tutorial
public class TutorialCloud : TutorialGeneric
{
    public TutorialCloud(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor)
        : base("cloud", gameboard, gameboardRenderer, logicProcessor)
    {
        m_gameboard.LockAllCells();
        m_storage.gameObject.SetActive(false);
        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotSaw);
        HideInventoryItem(CurrencyType.PgotJohn);
        ToggleAllInventories(false);    
        CreateBober1();
    }

    private void CreateBober1()
    {
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
        {
            var boberText = new List<string>
            {
                Localizator.Instance.Get("tutorial.cloud.1-1"),
            };

            // Chaining at StartHideAnimation lets the second bober begin while the first is still
            // animating out.
            ShowBober(boberText, CreateBober2, TextBoberEnum.Sherif, Direction.Left, DialogState.StartHideAnimation);
        });
    }

    private void CreateBober2()
    {
        var boberText = new List<string>
        {
            Localizator.Instance.Get("tutorial.cloud.1-2"),
        };

        void NextStepFunction()
        {
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => { NextStep(); });
        }

        ShowBober(boberText, NextStepFunction, TextBoberEnum.Robin, Direction.Right, DialogState.EndHideAnimation);
    }

    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        SetHandStartToRespawn();
        m_gameboard.LockAllCells();
        m_tutorialHandController.Enable();
        HighlightAndPointCell(new CellPoint(2, 1));
    }

    protected override void Step2()
    {
        AnalyticsStepStarted(20);
        ClearHighlight();
        m_gameboard.UnlockAllCells();
        m_tutorialHandController.Disable();
        m_storage.gameObject.SetActive(true);
        ShowInventoryItem(CurrencyType.PgotCrystal);
        ShowInventoryItem(CurrencyType.PgotSaw);
        ShowInventoryItem(CurrencyType.PgotJohn);
        ToggleAllInventories(true);
        IsWorks = false;
    }
}
