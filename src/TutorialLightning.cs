/*
 * Scripts a tutorial around the saw inventory item. The player is pointed from the saw slot to
 * cell (3,4), then from the respawn to the same cell, then at cell (1,2). Several steps pause with
 * DOTween delays and a ShowBober dialog before enabling the hand pointer and touch, so cells stay
 * locked until the prompt has been shown. Step6 skips ahead with NextStep when its cell is already
 * filled. The constructor hides the saw's indicator and the crystal and john items, and Step7
 * restores them and clears IsWorks.
 */
#region using

using UnityEngine;
using UnityEngine.Events;
using Config;
using Sellevo;
using DG.Tweening;

#endregion

public class TutorialLightning : TutorialGeneric
{
    private InventoryItem m_inventory;
 

    public TutorialLightning(GameBoard gameboard,
							GameBoardRenderer gameboardRenderer,
                            LogicProcessor logicProcessor)
        : base("lightning", gameboard, gameboardRenderer, logicProcessor)
    {
        m_inventory = m_gameboard.GetInventoryItem(CurrencyType.PgotSaw);
        m_inventory.ToggleIndicator(false);

        DestroyStorageAndHelipad();
        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotJohn);
    }
		
	
    protected override void Step3()
    {
        AnalyticsStepStarted(10);
        // Respawn touch is switched off so the inventory is the only source offered, and the
        // inventory itself stays untouchable until the hand appears.
        m_respawn.IsTouchEnabled = false;
        SetHandStartToInventory(CurrencyType.PgotSaw);

        m_gameboard.LockAllCells();
        m_inventory.IsTouchEnabled = false;

        // The 2.1 s delay, followed by another 0.6 s after ShowBober invokes its callback, makes
        // the hand, the highlight and inventory touch appear only after the dialog step.
        DOTween.Sequence().AppendInterval(2.1f).AppendCallback(() =>
        {
            EventDispatcher.Instance.Raise(
               new SelectPieceInRegionEvent { Source = PieceDragSource.Inventory, Tag = m_inventory.Tag });

            ShowBober(6, () =>
                          {
                              DOTween.Sequence().AppendInterval(0.6f).AppendCallback(() =>
                              {
                                  m_tutorialHandController.Enable();
                                  HighlightAndPointCell(new CellPoint(3, 4));
                                  m_inventory.IsTouchEnabled = true;
                              });     
                          });
        });
    }

    protected override void Step4()
    {
        AnalyticsStepStarted(20);
        m_respawn.IsTouchEnabled = true;
        m_gameboard.LockAllCells();
        ClearHighlight();
        m_tutorialHandController.Disable();

        DOTween.Sequence().AppendInterval(0.8f).AppendCallback(() =>
        {
            SetHandStartToRespawn();
            m_tutorialHandController.Enable();
            HighlightAndPointCell(new CellPoint(3, 4));
        });
       
    }

    protected override void Step5()
    {
        AnalyticsStepStarted(30);
        ClearHighlight();
        m_inventory.IsTouchEnabled = false;
        m_respawn.IsTouchEnabled = false;
        m_tutorialHandController.Disable();

        DOTween.Sequence().AppendInterval(2.1f).AppendCallback( ()=>
        {
            EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent { Source = PieceDragSource.Inventory, Tag = m_inventory.Tag });
            ShowBober(11, () =>
            {
                DOTween.Sequence().AppendInterval(0.6f).AppendCallback( () =>
                {
                    m_inventory.IsTouchEnabled = true;
                    m_respawn.IsTouchEnabled = true;
                    m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(new CellPoint(1, 2));
                });
            });
        });
    }

    protected override void Step6()
    {
        AnalyticsStepStarted(40);
        ClearHighlight();
        // Reads a copy of the logic matrix. If cell (1,2) is still Free it is highlighted again;
        // otherwise the step is skipped with NextStep.
        if (m_gameboard.GetLogicMatrixClone()[1, 2] == PieceType.Free)
        {
            CellPoint redCell = new CellPoint(1, 2);
            m_gameboardRenderer.TutorialCellsController.HighlightTutorialCell(redCell);
            
        }
        else
        {
            NextStep();
        }
    }

    protected override void Step7()
    {
        AnalyticsStepStarted(50);
        ClearHighlight();
        m_tutorialHandController.Disable();
        IsWorks = false;
        m_inventory.ToggleIndicator(true);
        ShowInventoryItem(CurrencyType.PgotJohn);
		ShowInventoryItem(CurrencyType.PgotCrystal);
	}
}
