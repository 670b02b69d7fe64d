/*
 * Runs the "building" tutorial. The constructor locks the board, hides the storage and three
 * inventory items, and collapses the inventories. When that finishes it marks cell (5,5) with an
 * icon, shows a character text, and points an arrow at the icon after 2.3 s. Closing the text
 * removes the marker, hides the arrow and calls NextStep. Step1 highlights cell (5,3) with the
 * hand. Step2 unlocks the board, restores storage and items, and re-enables dragging from storage.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
public class TutorialBuilding : TutorialGeneric
{
    /// <summary>
    /// Stays null if the text is closed and the marker removed before the 2.3 s delay ends.
    /// </summary>
    TutorialArrow m_tutorialArrow;

    public TutorialBuilding(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor) :
        base("building", gameboard, gameboardRenderer, logicProcessor)
    {
        m_gameboard.LockAllCells();
        m_storage.gameObject.SetActive(false);
        HideInventoryItem(CurrencyType.PgotJohn);
        HideInventoryItem(CurrencyType.PgotCrystal);
        HideInventoryItem(CurrencyType.PgotSaw);
        ToggleAllInventories(false, () => 
        {
            SetHandStartToRespawn();
            CreateBoberAndArrow(gameboard, gameboardRenderer);
        });
    }
    void CreateBoberAndArrow(GameBoard gameboard, GameBoardRenderer gameboardRenderer)
    {
        List<string> texts = new List<string> { Localizator.Instance.Get("tutorial.buildings.1-1" )};
        Transform parent = GameObject.Find("CanvasUI").transform;
        var diamond = new GameObject();
        diamond.transform.SetParent(parent);
        // The cell's position in units plus the board's X and Y gives the world position. For
        // example, a cell at (1.5, -2) on a board at (0, 3) ends up at (1.5, 1).
        Vector3 pos3 = (gameboardRenderer.GetCellPositionInUnits(new CellPoint(5, 5)));
        pos3 += new Vector3(gameboard.transform.position.x, gameboard.transform.position.y);
        diamond.transform.position = pos3;
        diamond.AddComponent<RectTransform>();
        // A separate overriding Canvas (order 101, "Dialogs" layer) gives the icon its own draw
        // order.
        var canvas = diamond.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 101;
        canvas.sortingLayerName = "Dialogs";
        EmptyImage ico = EmptyImage.FastInstantiate(CurrencyType.SpecialWellStone, diamond);
        RectTransform rectDiamond = ico.GetComponent<RectTransform>();
        rectDiamond.anchorMin = new Vector2(0.5f, 0.5f);
        rectDiamond.anchorMax = new Vector2(0.5f, 0.5f);
        rectDiamond.pivot = new Vector2(0.5f, 0.5f);
        rectDiamond.transform.localPosition = new Vector3(25f, -29f);
        rectDiamond.transform.localScale = Vector3.one * 0.4f;
        // Later lookups find the marker by this name through GameObject.Find.
        diamond.name = "TEMP_TARGET";
        // Shared by both closures so the delayed arrow creation can tell that the marker is
        // already gone.
        bool markerRemoved = false;
        UnityAction onClose = delegate
        {
            EmptyImage image = ico;
            // After a 1 s delay it removes the icon and marker, hides the arrow if one exists, and
            // advances the tutorial.
            DOTween.Sequence().AppendInterval(1f).AppendCallback(delegate
                {
                    GameObject go = GameObject.Find("TEMP_TARGET").gameObject;
                    image.GetComponent<EmptyImage>().FastDestroy();
                    GameObject.Destroy(go);
                    markerRemoved = true;
                    if (m_tutorialArrow != null)
                        m_tutorialArrow.Hide();
                    NextStep();
                });
        };
        DOTween.Sequence().AppendCallback(delegate
        {
            ShowBober(texts, onClose, TextBoberEnum.Robin, Direction.Left, DialogState.EndHideAnimation);
        }).AppendInterval(2.3f).AppendCallback(delegate
        {
            if (markerRemoved)
                return;
            // The Transform overload passes on only the marker's position at this moment; the
            // arrow does not follow it afterwards.
            Transform t = GameObject.Find("TEMP_TARGET").transform;
            m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, t, new Vector2(25f, -57f), parent);
            // Matches the marker canvas's sorting order of 101.
            m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
        });
    }

    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        m_gameboard.LockAllCells();

        m_tutorialHandController.Enable();

        HighlightAndPointCell(new CellPoint(5, 3));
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
        // Turns on drop regions only for pieces dragged from storage, and animates the change.
        EventDispatcher.Instance.Raise(new ToggleRegionsForPieceEvent
            {
                Animated = true,
                Enabled = true,
                Sources = new HashSet<PieceDragSource>{PieceDragSource.Storage}
            }
        );
        ToggleAllInventories(true);

        IsWorks = false;
    }
}
