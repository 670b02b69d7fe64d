/*
 * Sets up a short match tutorial. The constructor starts the hand at the respawn and removes the
 * storage, helipad and shop button. Step1 locks the board and points the hand at cell (1,0), and
 * Step2 removes the hand and highlight. Steps 3 to 6 have empty bodies.
 */
#region using

using UnityEngine;
using DG.Tweening;
using Sellevo;
using Config;
using Sellevo.Utils;

#endregion

public class TutorialMatchA3 : TutorialGeneric
{
    public TutorialMatchA3(GameBoard gameboard,
                           GameBoardRenderer gameboardRenderer,
                            LogicProcessor logicProcessor)
        : base("match_a3", gameboard, gameboardRenderer, logicProcessor)
    {
        SetHandStartToRespawn();
		DestroyStorageAndHelipad();
        HideShopButton();
    }
		
	
	
    protected override void Step1()
    {
        m_tutorialHandController.Enable();
        m_gameboard.LockAllCells();
        ClearHighlight();
		HighlightAndPointCell(new CellPoint(1,0));
    }
    
	protected override void Step2()
    {
	    m_tutorialHandController.Disable();
        ClearHighlight();
    }
    protected override void Step3()
    {
    }

    protected override void Step4()
    {
    }

    protected override void Step5()
    {
    }

    protected override void Step6()
    {
    }


}
