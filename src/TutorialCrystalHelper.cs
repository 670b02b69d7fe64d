/*
 * Keeps the board, its UserInput component and the owning tutorial, and subscribes to drag-start
 * and tap-while-selected events when constructed. The tap listener is registered with high
 * priority. Cleanup must be called to remove both listeners.
 */
using UnityEngine;

public class TutorialCrystalHelper
{
    private GameBoard m_gameboard;
    private UserInput m_userInput;
    private TutorialCrystal m_tutorial;

    public TutorialCrystalHelper(GameBoard gameboard, TutorialCrystal tutorial)
    {
        m_gameboard = gameboard;
        m_tutorial = tutorial;
        m_userInput = gameboard.GetComponent<UserInput>();

        EventDispatcher.Instance.AddListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        // событие должно запускаться раньше, чем GameBoardRenderer.OnTapGameBoardWhenPieceSelectedEvent()
        EventDispatcher.Instance.AddListener<TapGameBoardWhenPieceSelectedEvent>(OnTapGameBoardWhenPieceSelectedEvent, ListnerPriority.High);
    }

    /// <summary>
    /// Removes both listeners added in the constructor so the handlers stop receiving events.
    /// </summary>
    public void Cleanup()
    {
        EventDispatcher.Instance.RemoveListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        EventDispatcher.Instance.RemoveListener<TapGameBoardWhenPieceSelectedEvent>(OnTapGameBoardWhenPieceSelectedEvent);
    }

    void OnTapGameBoardWhenPieceSelectedEvent(TapGameBoardWhenPieceSelectedEvent e)
    {
    }

	void OnPieceDragStartEvent(PieceDragStartEvent e)
	{
	}

}
