/*
 * Runs a three-step match tutorial that gives the same hint twice and then frees the board. Step1
 * and Step2 lock all cells and highlight cells near A1 pieces with the hand. Step3 unlocks
 * everything, hides the hand and raises an event to highlight the Build mission target.
 */
#region using

using UnityEngine;
using DG.Tweening;
using Sellevo;
using Config;

#endregion

public class TutorialMatchTwoA2 : TutorialGeneric
{
    public TutorialMatchTwoA2(GameBoard gameboard,
                           GameBoardRenderer gameboardRenderer,
                            LogicProcessor logicProcessor)
        : base("match_a2", gameboard, gameboardRenderer, logicProcessor)
    {
        SetHandStartToRespawn();
		DestroyStorageAndHelipad();
        HideShopButton();
    }

    #region methods
	
	
    protected override void Step1()
    {
        m_tutorialHandController.Enable();
        m_gameboard.LockAllCells();
		HighlightCellsNearTypeAndShowHand(PieceType.A1);
    }
    
	protected override void Step2()
    {
        ClearHighlight();
        m_gameboard.LockAllCells();
		HighlightCellsNearTypeAndShowHand(PieceType.A1);
    }
    protected override void Step3()
    {
	    ClearHighlight();
        m_gameboard.UnlockAllCells();
	    m_tutorialHandController.Disable();
        EventDispatcher.Instance.Raise(new HighlightLevelTargetEvent(){
             MissionName = MissionName.Build
        });
    }
    #endregion
}
