/*
 * Animate runs a test-mode FindMatches for the hovered cell, makes each matched piece lean in an
 * endless loop, and stores each piece's start position in m_movedPieces. StopCurrentAnimation puts
 * the pieces back from those positions and clears the preview state. Leaving the board glides the
 * pieces back, while a made move snaps them back at once. SubscribeEvents must be called before
 * previews can be stopped by these events, and CleanupEventsSubscribtion removes both listeners.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// While a piece hovers over a cell, previews the move: the pieces that would merge with it lean
/// toward that cell (a test-mode FindMatches on the board), and the hint score fades in. Stopping
/// puts them back.
/// </summary>
public class MoveHighlightAnimator
{
    /// <summary>
    /// (-1, -1) means no cell, so the first Animate call is never skipped.
    /// </summary>
    private static readonly CellPoint NO_CELL = new CellPoint(-1, -1);
    /// <summary>
    /// This is the fraction of the distance to the target cell: a piece 1 unit away moves 0.15
    /// units toward it and back.
    /// </summary>
    private const float LEAN = 0.15f;
    private const float DURATION = 0.25f;

    private readonly GameBoard m_gameBoard;
    private readonly GameBoardRenderer m_renderer;
    private readonly object ANIMATION_ID = UniqueAnimationId.Get();
    private readonly object HINT_ANIMATION_ID = UniqueAnimationId.Get();

    /// <summary>
    /// Keys are the leaning pieces; this also stops one piece being started twice.
    /// </summary>
    private readonly Dictionary<Piece, Vector3> m_movedPieces = new Dictionary<Piece, Vector3>();
    private UserInput m_userInput;
    private CellPoint m_currentAnimationCell = NO_CELL;
    private CellPoint m_lastPoint = NO_CELL;
    private int m_hintScore;

    public MoveHighlightAnimator(GameBoard gameBoard, GameBoardRenderer renderer)
    {
        m_gameBoard = gameBoard;
        m_renderer = renderer;
    }

    public CellPoint CurrentAnimationCell
    {
        get { return m_currentAnimationCell; }
    }

    public CellPoint LastPoint
    {
        get { return m_lastPoint; }
    }

    /// <summary>
    /// Score the previewed move would earn (0 when it merges nothing).
    /// </summary>
    public int HintScore
    {
        get { return m_hintScore; }
    }

    public void SubscribeEvents(UserInput userInput)
    {
        m_userInput = userInput;
        m_userInput.OnGameBoardHoverLeave += OnGameBoardHoverLeave;
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
    }

    public void CleanupEventsSubscribtion()
    {
        if (m_userInput != null)
        {
            m_userInput.OnGameBoardHoverLeave -= OnGameBoardHoverLeave;
            m_userInput = null;
            EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
        }

        StopCurrentAnimation(false);
        StopCurrentAnimationHint();
    }

    public void Animate(CellPoint p, Piece piece)
    {
        // The check needs both points to equal p, so a cell tried without a match (current cell
        // still NO_CELL) is tried again on every call.
        if (piece == null || (m_currentAnimationCell.Equals(p) && m_lastPoint.Equals(p)))
        {
            return;
        }

        // The old preview snaps back before the new one is computed.
        StopCurrentAnimation(false);
        m_lastPoint = p;

        var logicProcessor = m_gameBoard.LogicProcessor;
        var matrix = m_gameBoard.GetLogicMatrixClone();
        var type = piece.CurrentType;
        if (type == PieceType.Crystal)
        {
            // A Crystal is previewed as the type FindBestMatchForCrystal picks for this cell.
            type = logicProcessor.FindBestMatchForCrystal(p, matrix, m_gameBoard.GetSoulsDictionaryClone());
        }

        // Free, Saw and Helicopter pieces get no preview, and neither does an occupied cell.
        if (type == PieceType.Free || type == PieceType.Saw || type == PieceType.Helicopter ||
            matrix[p.x, p.y] != PieceType.Free)
        {
            return;
        }

        PieceType[,] resultMatrix;
        Dictionary<object, PieceSoul> resultSouls;
        List<CellPoint> matched;
        PieceType resultType;
        List<MatchStepDef> steps;
        int score;
        // With no match the method returns with nothing leaning and a HintScore of 0, set by
        // StopCurrentAnimation.
        if (!logicProcessor.FindMatches(true, matrix, m_gameBoard.GetSoulsDictionaryClone(), p, type,
            out resultMatrix, out resultSouls, out matched, out resultType, out steps, out score))
        {
            return;
        }

        m_currentAnimationCell = p;
        m_hintScore = score;
        var target = (Vector3) m_renderer.GetCellWorldPositionInUnits(p);
        foreach (var cell in matched)
        {
            var matchedPiece = m_renderer.GetPieceAt(cell);
            if (matchedPiece == null || m_movedPieces.ContainsKey(matchedPiece))
            {
                continue;
            }

            var start = matchedPiece.transform.position;
            m_movedPieces.Add(matchedPiece, start);
            // Each piece keeps its own z and only leans in x and y.
            var lean = Vector3.Lerp(start, new Vector3(target.x, target.y, start.z), LEAN);
            // Loops of -1 with Yoyo repeat until ANIMATION_ID is killed.
            matchedPiece.transform.DOMove(lean, DURATION).SetId(ANIMATION_ID).SetLoops(-1, LoopType.Yoyo);
        }

        var hint = m_renderer.HintScoreEffect;
        if (hint != null)
        {
            // The running fade is killed first so two tweens don't both set alpha.
            DOTween.Kill(HINT_ANIMATION_ID, false);
            DOTween.To(() => hint.alpha, x => hint.alpha = x, 1f, DURATION).SetId(HINT_ANIMATION_ID);
        }
    }

    public void StopCurrentAnimation(bool animated)
    {
        // The loops are killed before positions are restored, so they can't move the pieces again.
        DOTween.Kill(ANIMATION_ID, false);
        foreach (var pair in m_movedPieces)
        {
            if (pair.Key == null)
            {
                continue;
            }

            if (animated)
            {
                // The return tween has no ANIMATION_ID, so a later Kill won't stop it.
                pair.Key.transform.DOMove(pair.Value, DURATION);
            }
            else
            {
                pair.Key.transform.position = pair.Value;
            }
        }

        m_movedPieces.Clear();
        // m_lastPoint is kept, so ResetPoints is needed to clear it.
        m_currentAnimationCell = NO_CELL;
        m_hintScore = 0;
    }

    public void StopCurrentAnimationHint()
    {
        DOTween.Kill(HINT_ANIMATION_ID, false);
        var hint = m_renderer.HintScoreEffect;
        if (hint != null)
        {
            hint.alpha = 0f;
        }
    }

    public void ResetPoints()
    {
        m_lastPoint = NO_CELL;
        m_currentAnimationCell = NO_CELL;
    }

    private void OnGameBoardHoverLeave()
    {
        StopCurrentAnimation(true);
        StopCurrentAnimationHint();
        ResetPoints();
    }

    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        StopCurrentAnimation(false);
        StopCurrentAnimationHint();
        ResetPoints();
    }
}
