using System.Collections;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

namespace Automator
{
    /// <summary>
    /// Taps a board cell while a piece is selected (the respawn's, or the one a
    /// BotActionTapToPieceDragSource picked), which places that piece there as a player's tap does.
    /// It raises no completion: the Bot advances on the move's end (or the levitation it starts).
    /// </summary>
    public class BotActionPlacePieceToCell : BotActionBase
    {
        private readonly CellPoint m_cell;

        public BotActionPlacePieceToCell(CellPoint cell)
        {
            m_cell = cell;
        }

        protected override IEnumerator Run()
        {
            UserInput input = null;
            yield return WaitFor(() => (input = FindBoardInput()) != null
                && input.SelectedPiece != null && input.SelectedPiece.Piece != null
                && InputController.Instance.InputEnabled, "a selected piece on the board");
            if (IsTimedOut)
            {
                yield break;
            }

            Bot.Instance.WaitForEndMove = true;
            BotInput.Instance.MousePosition = GameManager.Instance.GameBoardRenderer.GetCellWorldPositionInUnits(m_cell);

            SelectedPieceDef selected = input.SelectedPiece;
            bool isRejected = false;
            SimpleEventDispatcher.EventDelegate<ResetDragSourcesEvent> onReset = e => isRejected = true;
            EventDispatcher.Instance.AddListener(onReset);
            EventDispatcher.Instance.Raise(new TapGameBoardWhenPieceSelectedEvent
            {
                Piece = selected.Piece,
                Source = new PieceDragSourceDef { Id = selected.Source, Tag = selected.Tag },
                Point = m_cell
            });
            EventDispatcher.Instance.RemoveListener(onReset);

            if (isRejected)
            {
                // No move follows a refused placement, so the script stops here.
                Logger.LogErrorFormat("Bot: {0} can't be placed at ({1}, {2})", selected.Piece.CurrentType, m_cell.x, m_cell.y);
            }
        }

        private static UserInput FindBoardInput()
        {
            GameBoard board = GameManager.Instance.GameBoard;
            return board != null && GameManager.Instance.GameBoardRenderer != null ? board.GetComponent<UserInput>() : null;
        }
    }
}
