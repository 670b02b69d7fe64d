/*
 * Drives a countdown attack on the board that is tied to the MovesLimit mission. Callers pass each
 * FieldSituation to NextStep, which runs Process at once or, while board animations are playing,
 * keeps it until GameboardAnimationsCompletedEvent arrives. Process takes the mission's
 * CurrentValue minus TargetValue as the remaining moves. At or below the def's threshold,
 * Highlight picks cells and spawns targets on them. At zero or below, given a usable field,
 * ShowUpcell opens a dialog whose callbacks either run Kill, which bombs the selected cells and
 * grants MovesToAdd, or clear the targets and grant the moves anyway. Init must run before
 * NextStep, because Process and Highlight read m_def and m_view.
 */
using DG.Tweening;
using Sellevo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = Sellevo.Core.Logger;


public class CellsKiller : MonoBehaviour
{
    /// <summary>
    /// Pause in seconds used between steps in the Kill and ShowUpcell tween sequences.
    /// </summary>
    private const float DELAY_BEFORE_ACTIONS = 1f;

    /// <summary>
    /// Cells chosen for the next attack. SelectCells fills it, Highlight and Kill read it, and
    /// UpdateParamsForNextAttack empties it. While it is non-empty, SelectCells(false) keeps the
    /// current choice.
    /// </summary>
    private List<CellPoint> m_pointsToKIll = new List<CellPoint>();
    private CellsKillerDef m_def;

    private CellsKillerView m_view;

    /// <summary>
    /// Raised by one on each Kill call.
    /// </summary>
    private int m_attacksCount = 0;
    /// <summary>
    /// Mission CurrentValue that Process last handled. It lets Process and IsTimeToAction ignore a
    /// repeat of the same move count.
    /// </summary>
    private int m_lastProcessedMove = -1;
    /// <summary>
    /// Set by NextStep while animations play. Only the latest value is kept, and it is replayed
    /// when the animations-completed event fires.
    /// </summary>
    private FieldSituation? m_pendingFieldSituation;
    private Mission m_movesLimitMission;
    private LevelCompletedShake m_shake;

    /// <summary>
    /// Targets currently shown, keyed by cell. If it is non-empty, Highlight only re-animates them.
    /// Kill indexes it with every selected point, so it must hold a target for each of them.
    /// </summary>
    private readonly Dictionary<CellPoint, CellsKillerTarget> m_targets = new Dictionary<CellPoint, CellsKillerTarget>();
    private bool m_watchForInputEnabledState = true;

    public int AttacksCount
    {
        get { return m_attacksCount; }
    }

    public int RemainingMovesWhenHighlight
    {
        get { return m_def.RemainingMovesWhenHighlight; }
    }

    void Start() 
    {
        // Both listeners are added at Low priority, and OnDestroy removes them with the same
        // priority.
        EventDispatcher.Instance.AddListener<GameboardAnimationsCompletedEvent>(OnGameboardAnimationsCompletedEvent, ListnerPriority.Low);
        EventDispatcher.Instance.AddListener<InputToggledEvent>(OnInputToggledEvent, ListnerPriority.Low);

        m_shake = GetComponent<LevelCompletedShake>();

        // The mission is looked up only if it was not already set.
        if (m_movesLimitMission == null)
        {
            m_movesLimitMission = GameManager.Instance.MissionController.GetMissionWithType(MissionName.MovesLimit);
        }
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<GameboardAnimationsCompletedEvent>(OnGameboardAnimationsCompletedEvent, ListnerPriority.Low);
        EventDispatcher.Instance.RemoveListener<InputToggledEvent>(OnInputToggledEvent, ListnerPriority.Low);
    }

    private void OnGameboardAnimationsCompletedEvent(GameboardAnimationsCompletedEvent e)
    {
        // Non-null only when NextStep deferred its work because animations were running.
        if (m_pendingFieldSituation != null)
        {
            Process(m_pendingFieldSituation.Value);
        }
    }

    private void OnInputToggledEvent(InputToggledEvent e)
    {
    }

    /// <summary>
    /// True when the remaining moves equal the highlight threshold or zero, and this move count has
    /// not been processed yet. Example: CurrentValue 12, TargetValue 7, threshold 5 gives 5
    /// remaining, so it returns true unless m_lastProcessedMove is 12.
    /// </summary>
    private bool IsTimeToAction()
    {
        var remainingMoves = m_movesLimitMission.CurrentValue - m_movesLimitMission.TargetValue;
        if (remainingMoves == m_def.RemainingMovesWhenHighlight || remainingMoves == 0)
        {
            if (m_movesLimitMission.CurrentValue != m_lastProcessedMove)
            {
                return true;
            }
        }
        return false;
    }

    private void Process(FieldSituation fs)
    {
        Logger.Log("CellsKiller: Process");
        // Cleared first, so the animations-completed handler cannot replay a situation that has
        // already been handled.
        m_pendingFieldSituation = null;

        var currentMovesMade = m_movesLimitMission.CurrentValue;
        // The same move count can arrive twice, directly from NextStep and again from the deferred
        // event. Only the first arrival does any work.
        if (currentMovesMade == m_lastProcessedMove)
        {
            return;
        }
        m_lastProcessedMove = currentMovesMade;
        var targetMoves = m_movesLimitMission.TargetValue;
        var remainingMoves = currentMovesMade - targetMoves;
        // Exactly at the threshold, input is blocked for a fixed two seconds and then turned back
        // on.
        if (remainingMoves == m_def.RemainingMovesWhenHighlight)
        {
            m_watchForInputEnabledState = false;
            Logger.Log("CellsKiller: Toggle input to FALSE at Process");
            InputController.Instance.InputEnabled = false;
            DOTween.Sequence()
                .AppendInterval(2f)
                .AppendCallback(() =>
                {
                    Logger.Log("CellsKiller: Toggle input to TRUE at Process");
                    InputController.Instance.InputEnabled = true;
                    m_watchForInputEnabledState = true;
                });
        }

        // Highlight calls SelectCells(false), so cells chosen on an earlier move are kept, and
        // targets that already exist are only re-animated.
        if (remainingMoves <= m_def.RemainingMovesWhenHighlight)
        {
            Highlight();
        }

        // The view gets remaining moves as a fraction of the threshold. For example, 3 of 5 gives
        // 0.6, and 0 gives 0.
        m_view.SetPosition((float)remainingMoves / (float)m_def.RemainingMovesWhenHighlight);
        // With no moves left, the dialog appears only if the field still has free cells without
        // fog, or storage or the saw can be used. Otherwise nothing further happens here.
        if (remainingMoves <= 0)
        {
            if (fs.Has(FieldSituation.FreeCellsWithoutFog))
            {
                ShowUpcell();
            }
            else
            {
                if (fs.Has(FieldSituation.CanUseStorage) || fs.Has(FieldSituation.CanUseSaw))
                {
                    ShowUpcell();
                }
            }
        }
    }

    /// <summary>
    /// Input and the bottom panel are switched off before processing whenever a threshold move is
    /// reached, so the player cannot act while the targets or the dialog are prepared.
    /// </summary>
    public void NextStep(FieldSituation fs)
    {
        if (IsTimeToAction())
        {
            Logger.Log("CellsKiller: Toggle input to FALSE at NextStep");
            InputController.Instance.InputEnabled = false;
            EventDispatcher.Instance.Raise(new ToggleBottomPanelEvent { Enabled = false });
        }

        if (GameManager.Instance.GameBoardRenderer.CurrentlyPlaingAnimationsCount == 0)
        {
            Logger.Log("CellsKiller: NextStep");
            Process(fs);
        }
        else
        {
            Logger.Log("CellsKiller: NextStep: wait for animations");
            m_pendingFieldSituation = fs;
        }
    }

    /// <summary>
    /// Both prefab pools are sized to CountOfCellsToKill. This must be called before NextStep or
    /// Highlight.
    /// </summary>
    public void Init(CellsKillerDef def, CellsKillerView view)
    {
        m_def = def;

        // Create pool

        var prefabTarget = ResourcesManager.Instance.Load<GameObject>("GameBoard/CellsKillerTarget");
        var prefabBomb = ResourcesManager.Instance.Load<GameObject>("GameBoard/CellsKillerBomb");
        var poolTarget = FastPoolManager.CreatePool(prefabTarget, true, m_def.CountOfCellsToKill, 0);
        var poolBomb = FastPoolManager.CreatePool(prefabBomb, true, m_def.CountOfCellsToKill, 0);
        poolTarget.NotificationType = poolBomb.NotificationType = PoolItemNotificationType.Interface;
        m_view = view;
    }

    /// <summary>
    /// When resetOldSelection is false, an existing non-empty selection is kept as is. Otherwise a
    /// new selection is built from a clone of the board's logic matrix.
    /// </summary>
    public void SelectCells(bool resetOldSelection)
    {
        if (resetOldSelection)
        {
            m_pointsToKIll.Clear();
        }
        if (m_pointsToKIll.Count > 0)
        {
            return;
        }
        m_pointsToKIll = new List<CellPoint>();
        var matrix = GameManager.Instance.GameBoard.GetLogicMatrixClone();
        SelectCellsUsingSpecialRules(matrix);
        // Later selection stages can overshoot the count, so the list is cut back. Example: with a
        // count of 3 and 5 points chosen, the 2 points from index 3 onward are removed.
        if (m_pointsToKIll.Count > m_def.CountOfCellsToKill)
        {
            m_pointsToKIll.RemoveRange(m_def.CountOfCellsToKill, m_pointsToKIll.Count - m_def.CountOfCellsToKill);
        }
    }

    private void PrintPointsToKill(string comment)
    {
        var result = "CellsKiller: PrintPointsToKill: " + comment + "\n";
        foreach (var point in m_pointsToKIll)
        {
            result += point + " ";
        }
        Logger.Log(result);
    }

    /// <summary>
    /// Chooses cells in stages on a private copy of the matrix, turning each used or excluded cell
    /// into Wall so later scans skip it. The stages are: one neighbour each around A4 pieces, an
    /// optional obstacle and tile, free cells, any remaining unmasked cell, and finally any
    /// non-wall cell of the original matrix.
    /// </summary>
    private void SelectCellsUsingSpecialRules(PieceType[,] matrix)
    {
        Logger.Log("CellsKiller: SelectCellsUsingSpecialRules: start!");
        var touchablePieces = new HashSet<PieceType> { PieceType.Free, PieceType.A1, PieceType.B1 };
        var untouchablePieces = new HashSet<PieceType> { PieceType.A4 };
        var piecesNearKill = new HashSet<PieceType> { PieceType.A5, PieceType.A6, PieceType.E1 };

        var mutableMatrix = (PieceType[,])matrix.Clone();
        var remainingCountToKill = m_def.CountOfCellsToKill;
        // Random count of cells to take next to A4 pieces, from x to y of the def inclusive,
        // capped at the total to kill.
        var remainingCountOfAffectedHighlevelPieces = Math.Min(RandomUtils.IntRangeInclusive(m_def.CountOfAffectedHighlevelPieces.x, m_def.CountOfAffectedHighlevelPieces.y), remainingCountToKill);
        Logger.LogFormat("CellsKiller: SelectCellsUsingSpecialRules: Affect: {0} highlevel from total {1} to kill", remainingCountOfAffectedHighlevelPieces, remainingCountToKill);
        
        var pointsWithPiecesNearKill = new List<CellPoint>();
        var pointsWithUntouchablePieces = new List<CellPoint>();
        var pointsWithFreeCells = new List<CellPoint>();
        var pointsWithObstacles = new List<CellPoint>();
        var pointsWithTiles = new List<CellPoint>();

        for (int x = 0; x < mutableMatrix.GetLength(0); x++)
        {
            for (int y = 0; y < mutableMatrix.GetLength(1); y++)
            {
                var pieceType = mutableMatrix[x, y];
                if (pieceType == PieceType.Wall)
                {
                    continue;
                }
                if (untouchablePieces.Contains(pieceType))
                {
                    pointsWithUntouchablePieces.Add(new CellPoint(x, y));
                }
                else if (piecesNearKill.Contains(pieceType))
                {
                    pointsWithPiecesNearKill.Add(new CellPoint(x, y));
                }      
            }
        }

        // The shuffle varies which A4 pieces get a neighbour picked while the budget lasts.
        pointsWithUntouchablePieces = pointsWithUntouchablePieces.Shuffle();
        foreach (var point in pointsWithUntouchablePieces)
        {
            mutableMatrix[point.x, point.y] = PieceType.Wall;
        }

        // A4 and near-kill pieces are masked so the masked-matrix stages never choose them. Only
        // the final stage, which reads the original matrix, can reach them.
        foreach (var point in pointsWithPiecesNearKill)
        {
            mutableMatrix[point.x, point.y] = PieceType.Wall;
        }

        // For each A4 point, the first touchable neighbour in shuffled order may be picked. All of
        // that point's neighbours are then walled, so each A4 point gives at most one cell, and
        // its neighbours are masked even after the budget runs out.
        foreach (var point in pointsWithUntouchablePieces)
        {
            var surroundingPoints = GameManager.Instance.GameBoard.LogicProcessor.GetCellsNearPoint(point).Shuffle();
            foreach (var surroundingPoint in surroundingPoints)
            {
                var surroundingPieceType = mutableMatrix[surroundingPoint.x, surroundingPoint.y];
                if (touchablePieces.Contains(surroundingPieceType))
                {
                    if (remainingCountOfAffectedHighlevelPieces > 0)
                    {
                        remainingCountToKill--;
                        remainingCountOfAffectedHighlevelPieces--;
                        m_pointsToKIll.Add(surroundingPoint);
                    }

                    foreach (var pointToMask in surroundingPoints)
                    {
                        mutableMatrix[pointToMask.x, pointToMask.y] = PieceType.Wall;
                    }
                }
            }     
        }

        PrintPointsToKill("After select piecesNearKill");

        if (remainingCountToKill <= 0)
        {
            PrintPointsToKill("Final 1");
            return;
        }

        // Second scan of the masked matrix. A2 cells are treated as tiles, Obstacle cells as
        // obstacles, and touchable pieces as free cells.
        for (int x = 0; x < mutableMatrix.GetLength(0); x++)
        {
            for (int y = 0; y < mutableMatrix.GetLength(1); y++)
            {
                var pieceType = mutableMatrix[x, y];
                if (pieceType == PieceType.Wall)
                {
                    continue;
                }
                if (pieceType == PieceType.A2)
                {
                    pointsWithTiles.Add(new CellPoint(x, y));
                }
                else if (pieceType == PieceType.Obstacle)
                {
                    pointsWithObstacles.Add(new CellPoint(x, y));
                }
                else if (touchablePieces.Contains(pieceType))
                {
                    pointsWithFreeCells.Add(new CellPoint(x, y));
                }
            }
        }

        pointsWithFreeCells = pointsWithFreeCells.Shuffle();
        pointsWithTiles = pointsWithTiles.Shuffle();
        pointsWithObstacles = pointsWithObstacles.Shuffle();

        // Each of these two picks happens with a chance of 10 in 100.
        if (remainingCountToKill > 0 && pointsWithObstacles.Count > 0 && RandomUtils.IntRangeInclusive(1, 100) <= 10)
        {
            var randomIndex = RandomUtils.IntRange(0, pointsWithObstacles.Count);
            var point = pointsWithObstacles[randomIndex];
            m_pointsToKIll.Add(point);
            remainingCountToKill--;
            mutableMatrix[point.x, point.y] = PieceType.Wall;
        }

        if (remainingCountToKill > 0 && pointsWithTiles.Count > 0 && RandomUtils.IntRangeInclusive(1, 100) <= 10)
        {
            var randomIndex = RandomUtils.IntRange(0, pointsWithTiles.Count);
            var point = pointsWithTiles[randomIndex];
            m_pointsToKIll.Add(point);
            remainingCountToKill--;
            mutableMatrix[point.x, point.y] = PieceType.Wall;
        }

        // Free cells fill the rest in shuffled order. The loop lowers the remaining count together
        // with the index.
        for (var i = 0; i < pointsWithFreeCells.Count && remainingCountToKill > 0; remainingCountToKill--, i++)
        {
            var point = pointsWithFreeCells[i];
            m_pointsToKIll.Add(point);
            mutableMatrix[point.x, point.y] = PieceType.Wall;
        }

        PrintPointsToKill("After select freeToKillPieces");

        // Fallback that takes any still-unmasked cell, including obstacles and tiles that were not
        // picked above.
        if (remainingCountToKill > 0)
        {
            Logger.Log("Not found enough cells to kill using default logic. Let's kill'em all!!!1");
            var remainingPoints = new List<CellPoint>();
            for (int x = 0; x < mutableMatrix.GetLength(0); x++)
            {
                for (int y = 0; y < mutableMatrix.GetLength(1); y++)
                {
                    var pieceType = mutableMatrix[x, y];
                    if (pieceType == PieceType.Wall)
                    {
                        continue;
                    }
                    remainingPoints.Add(new CellPoint(x, y));
                }
            }
            remainingPoints = remainingPoints.Shuffle();
            for (var i = 0; i < remainingPoints.Count && remainingCountToKill > 0; remainingCountToKill--, i++)
            {
                m_pointsToKIll.Add(remainingPoints[i]);
            }
        }

        PrintPointsToKill("Final 2");

        // Last fallback, which reads the original matrix and skips points that are already chosen.
        // It first takes points that are neither A4 nor near-kill. If the count is still short, it
        // adds every point left, and SelectCells trims the excess.
        if (remainingCountToKill > 0)
        {
            List<CellPoint> regularPoints = new List<CellPoint>();
            for (int x = 0; x < matrix.GetLength(0); x++)
            {
                for (int y = 0; y < matrix.GetLength(1); y++)
                {
                    var pieceType = matrix[x, y];
                    if (pieceType == PieceType.Wall)
                    {
                        continue;
                    }
                    var point = new CellPoint(x, y);
                    if (!m_pointsToKIll.Contains(point))
                    {
                        regularPoints.Add(point);
                    }
                }
            }
            regularPoints = regularPoints.Shuffle();
            for (var i = regularPoints.Count - 1; i >= 0 && remainingCountToKill > 0; i--)
            {
                var point = regularPoints[i];
                if (!pointsWithUntouchablePieces.Contains(point) && !pointsWithPiecesNearKill.Contains(point))
                {
                    regularPoints.RemoveAt(i);
                    m_pointsToKIll.Add(point);
                    remainingCountToKill--;
                }
            }

            PrintPointsToKill("After select any points wo untouchablePieces & piecesNearKill");

            if (remainingCountToKill > 0)
            {
                for (var i = regularPoints.Count - 1; i >= 0; i--)
                {
                    var point = regularPoints[i];
                    regularPoints.RemoveAt(i);
                    m_pointsToKIll.Add(point);
                    remainingCountToKill--;
                }
            }

            PrintPointsToKill("Final 3");
        }

        if (remainingCountToKill > 0)
        {
            Logger.LogWarning("SelectCellsUsingSpecialRules finished, but remainingCountToKill == " + remainingCountToKill);
        }
    }

    /// <summary>
    /// Appends every cell that is neither None nor Wall, in shuffled order, with no limit on the
    /// count.
    /// </summary>
    private void SelectCellsToKillUsingRandom(PieceType[,] matrix)
    {
        var result = new List<CellPoint>();
        for (int x = 0; x < matrix.GetLength(0); x++)
        {
            for (int y = 0; y < matrix.GetLength(1); y++)
            {
                if (matrix[x, y] != PieceType.None && matrix[x, y] != PieceType.Wall)
                {
                    result.Add(new CellPoint(x, y));
                }
            }
        }
        result = result.Shuffle();
        m_pointsToKIll.AddRange(result);
    }

    /// <summary>
    /// Selects cells if none are chosen, tints their cell backs red and removes their filled-cell
    /// rendering.
    /// </summary>
    public void DebugHighlight()
    {        
        SelectCells(false);        
        var allowedPoints = UnityEngine.Object.FindObjectsOfType<CellBack>().ToList();
        foreach (var point in m_pointsToKIll)
        {
            var cellBack = allowedPoints.FirstOrDefault(e => e.CellPoint.Equals(point));
            if (cellBack != null)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                cellBack.gameObject.GetComponentInChildren<SpriteRenderer>().color = Color.red;
#pragma warning restore CS0618 // Type or member is obsolete
            }
            GameManager.Instance.GameBoardRenderer.RemoveFilledCell(point);
        }
    }

    public void DebugClearHighlight()
    {   
        var result = UnityEngine.Object.FindObjectsOfType<CellBack>().ToList();
        foreach (var node in result)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            node.gameObject.GetComponentInChildren<SpriteRenderer>().color = Color.white;
#pragma warning restore CS0618 // Type or member is obsolete
        }
    }

    /// <summary>
    /// On the first call, spawns a target on each selected cell, staggered by 0.25 s. After delay
    /// plus 0.25 s per target, it shows the warning and restores input and the panel. For example,
    /// 3 targets finish at 1.25 s. Later calls only pulse the existing targets.
    /// </summary>
    public void Highlight()
    {
        SelectCells(false);
        if (m_targets.Count > 0)
        {
            foreach (var target in m_targets.Values)
            {
                target.AnimateAttention();
            }
            m_view.StartAngerShine();
            GameSoundManager.PlayHintForSheriff();
        }
        else
        {
            AnalyticsEvents.SendCustomEvent("sheriff_create_target");
            foreach (var point in m_pointsToKIll)
            {
                var gbr = GameManager.Instance.GameBoardRenderer;
                var position = (Vector3)gbr.GetCellWorldPositionInUnits(point);
                // The target is placed in front of the cell. For example, a cell z order of 0.3
                // gives z = -1.7.
                position.z = -2f + gbr.ZOrdersForCells[point];
                var target = CellsKillerMowItem.Create<CellsKillerTarget>(position);
                target.transform.SetParent(gameObject.transform, true);
                // Dictionary.Add throws on a duplicate point. The exception is caught and logged
                // so the remaining points still get targets.
                try
                {
                    m_targets.Add(point, target);
                }
                catch (Exception)
                {
                    Logger.Log("Exception in m_targets.Add");
                }
            }

            Transform sher = m_view.GetSherif();
            var index = 0;
            const float delay = 0.5f;
            foreach (var target in m_targets.Values)
            {
                target.AnimateSpawn(0 + 0.25f * index, sher, delay);
                index++;
            }
            DOTween
                .Sequence()
                .AppendInterval(delay + 0.25f * m_targets.Count)
                .AppendCallback(
                () =>
                {
                    // The {0} placeholder in the localized text is replaced with the highlight
                    // threshold.
                    m_view.SetMessage(Localizator.Instance.Get("sheriff.bober.warning").Replace("{0}", m_def.RemainingMovesWhenHighlight.ToString()));
                    m_view.StartAngerShine();
                    m_watchForInputEnabledState = false;
                    InputController.Instance.InputEnabled = true;
                    EventDispatcher.Instance.Raise(new ToggleBottomPanelEvent { Enabled = true });
                    GameManager.Instance.GameBoard.ShowRemaindersAboutRegionsIfNeeded();
                });
        }
    }

    /// <summary>
    /// Animates every target away and empties the dictionary, so the next Highlight spawns new
    /// targets.
    /// </summary>
    public void ClearHighlight()
    {
        foreach (var target in m_targets.Values)
        {
            target.AnimateHideAndDestroy();
        }
        GameSoundManager.PlaysheriffHideEffect();
        m_targets.Clear();
    }

    /// <summary>
    /// After 0.5 s, launches one bomb per selected cell, staggered by 0.25 s. Each bomb shakes the
    /// camera on arrival, hides its target and then removes the cell from the field and the
    /// renderer. Hiding the last bomb triggers a field situation check. Input and the bottom panel
    /// come back DELAY_BEFORE_ACTIONS after the launch.
    /// </summary>
    private void Kill()
    {
        m_attacksCount++;
        var moveTime = 0.5f;
        var delay = 0.1f;
        Logger.Log("CellsKiller: Toggle input to FALSE at Kill");
        InputController.Instance.InputEnabled = false;
        AnalyticsEvents.SendCustomEvent("sheriff_attack");
        DOTween
            .Sequence()
            .AppendInterval(0.5f)
            .AppendCallback(
            () => 
            {
                var allCells = UnityEngine.Object.FindObjectsOfType<CellBack>().ToList();
                for (var i = 0; i < m_pointsToKIll.Count; i++)
                {
                    var isLast = i == m_pointsToKIll.Count - 1;
                    var point = m_pointsToKIll[i];
                    var gbr = GameManager.Instance.GameBoardRenderer;
                    var position = (Vector3)gbr.GetCellWorldPositionInUnits(point);
                    // One unit further forward than the target, so the bomb is drawn over it.
                    position.z = -2f + gbr.ZOrdersForCells[point] - 1f;
                    var bomb = CellsKillerMowItem.Create<CellsKillerBomb>(position);
                    var target = m_targets[point];
                    var cell = allCells.FirstOrDefault(e => e.CellPoint.Equals(point));
                    bomb.transform.SetParent(transform, true);

                    bomb.AnimateSpawn(0 + 0.25f * i, m_view.Bomb, moveTime, () =>
                    {
                        m_shake.ShakeCamera();
                        target.AnimateHideAndDestroy(delay, true, () =>
                        {
                            if (cell != null)
                            {
                                // The cell object is moved far off screen before its cell is
                                // removed from the field.
                                cell.gameObject.transform.Translate(Vector3.one * 100000);
                                GameManager.Instance.GameBoard.RemoveCellFromField(point);
                            }
                            GameManager.Instance.GameBoardRenderer.RemoveFilledCell(point);
                        });
                        bomb.AnimateHideAndDestroy(delay, true, () =>
                        {
                            if (isLast)
                            {
                                GameManager.Instance.GameBoard.CheckAndProcessSituationOnField();
                            }
                        });
                    });
                }

                // Clearing happens right after scheduling. Each bomb callback already holds its
                // own point, target, cell and isLast flag, so the later clearing of the dictionary
                // and of m_pointsToKIll does not affect them.
                m_targets.Clear();
                UpdateParamsForNextAttack();
            })
            .AppendInterval(DELAY_BEFORE_ACTIONS)
            .AppendCallback(() =>
            {                
                Logger.Log("CellsKiller: Toggle input to TRUE at Kill");
                InputController.Instance.InputEnabled = true;
                EventDispatcher.Instance.Raise(new ToggleBottomPanelEvent { Enabled = true });
                GameManager.Instance.GameBoard.ShowRemaindersAboutRegionsIfNeeded();
            });
    }

    /// <summary>
    /// Grants MovesToAdd and drops the selection so the next attack chooses new cells. Each attack
    /// kills one cell fewer, down to a minimum of one: 3, then 2, then 1, then 1.
    /// </summary>
    private void UpdateParamsForNextAttack()
    {
        EventDispatcher.Instance.Raise(new MovesPurchasedEvent { Amount = m_def.MovesToAdd });
        m_pointsToKIll.Clear();
        m_watchForInputEnabledState = true;
        if (m_def.CountOfCellsToKill > 1)
        {
            m_def.CountOfCellsToKill--;
        }
    }

    /// <summary>
    /// Blocks input, then after a delay shows the dialog. The first callback schedules Kill and the
    /// give-up button after another delay. The second callback removes the targets and grants
    /// MovesToAdd without killing. The selection is kept, so the next Highlight puts targets on the
    /// same cells.
    /// </summary>
    private void ShowUpcell()
    {
        Logger.Log("CellsKiller: Toggle input to FALSE at ShowUpcell 1");
        InputController.Instance.InputEnabled = false;
        EventDispatcher.Instance.Raise(new ToggleBottomPanelEvent { Enabled = false });
        DOTween.Sequence()
            .AppendInterval(DELAY_BEFORE_ACTIONS)
            .AppendCallback(() =>
            {
                m_watchForInputEnabledState = false;
                Logger.Log("CellsKiller: Toggle input to TRUE at ShowUpcell");
                InputController.Instance.InputEnabled = true;
                m_view.ShowDialog(m_def.MovesToAdd, () =>
                {
                    DOTween.Sequence().AppendInterval(DELAY_BEFORE_ACTIONS).AppendCallback(() =>
                    {
                        Kill();
                        m_view.AddBtnGiveUp();
                    });
                    m_view.SetPosition(1f);
                },
                () =>
                {
                    ClearHighlight();
                    m_view.SetMessage(Localizator.Instance.Get("sheriff.bober.anger"), true);
                    m_view.SetPosition(1);
                    EventDispatcher.Instance.Raise(new MovesPurchasedEvent { Amount = m_def.MovesToAdd });
                    EventDispatcher.Instance.Raise(new ToggleBottomPanelEvent { Enabled = true });
                    GameManager.Instance.GameBoard.ShowRemaindersAboutRegionsIfNeeded();
                });
            });
    }
}
