/*
 * Runs one puzzle board: it keeps a grid of piece types, a parallel grid of cell-modifier flags
 * and a map of per-cell souls, loads them from the level config in Init, and reacts to drag-drop,
 * tap, release and unlock events from the global dispatcher. An accepted move runs
 * CheckCanPlacePiece, then PlacePiece, which passes the grids by ref to LogicProcessor.Step and
 * then calls CheckAndProcessSituationOnField to choose win, fail or continue. GetSituationOnField
 * condenses the grids and the storage, respawn and inventory contents into FieldSituation flags,
 * which drive both that choice and the hint arrows. Init reads fields that only Start assigns, so
 * Start must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public partial class GameBoard : CommonBehaviour
{
    private LogicProcessor m_logicProcessor;
    private GameBoardSettings m_settings;
    private GameBoardRenderer m_renderer;
    private RandomPiece m_randomPiece;
    private UserInput m_userInput;
    private GameBoardLevel m_level;
    private TutorialController m_tutorialController;
    private CellsKiller m_cellsKiller;

    /// <summary>
    /// Indexed [x, y]; the loops here bound x by FieldWidth and y by FieldHeight. It is passed by
    /// ref into LogicProcessor.Step, which may write to it or replace it.
    /// </summary>
    private PieceType[,] m_logicMatrix;
    /// <summary>
    /// Bit flags per cell, read with Has and cleared with bitwise masks; FogOfWar is the flag the
    /// rules here check.
    /// </summary>
    private CellModifierType[,] m_modifiersMatrix;

    /// <summary>
    /// Keys are object, and every lookup in this class uses a CellPoint as the key.
    /// </summary>
    private Dictionary<object, PieceSoul> m_souls;



    [SerializeField] private Storage m_storage;
    [SerializeField] private Respawn m_respawn;
    [SerializeField] private Helipad m_helipad;
    [SerializeField] private CellsKillerView m_cellsKillerView;

    [SerializeField] private InventoryItem[] m_inventoryItems;

    /// <summary>
    /// CheckCanPlacePiece refuses any cell in this set. PlacePiece clears the whole set before each
    /// step, so a lock lasts for at most one move.
    /// </summary>
    private HashSet<CellPoint> m_lockedCells = new HashSet<CellPoint>();

    private bool m_previewMode;

    /// <summary>
    /// Set by GameOverWin or GameOverFail. The animations-completed handler starts the win poll
    /// only when this is Success.
    /// </summary>
    private GameOverResult m_gameOverResult;

    /// <summary>
    /// Filled by Step's out parameter. While it is true, CheckAndProcessSituationOnField does not
    /// fail on out-of-moves, and GetSituationOnField adds LevitationInProgress.
    /// </summary>
    private bool m_isLevitationOnLastStep;

    /// <summary>
    /// Updated only by a non-winning CheckAndProcessSituationOnField call.
    /// </summary>
    private FieldSituation m_lastFieldSituation;

    public GameBoardSettings Settings
    {
        get { return m_settings; }
    }


    public Dictionary<object, PieceSoul> Souls
    {
        get { return m_souls; }
    }

    public Storage Storage
    {
        get { return m_storage; }
    }

    public LogicProcessor LogicProcessor
    {
        get { return m_logicProcessor; }
    }

    public Respawn Respawn
    {
        get { return m_respawn; }
    }

    public GameBoardLevel Level
    {
        get { return m_level; }
    }

    public TutorialController TutorialController
    {
        get { return m_tutorialController; }
        set { m_tutorialController = value; }
    }

    public bool IsLevitationOnLastStep
    {
        get { return m_isLevitationOnLastStep; }
    }

    public FieldSituation LastFieldSituation
    {
        get { return m_lastFieldSituation; }
    }

    public CellsKiller CellsKiller
    {
        get { return m_cellsKiller; }
    }

    /// <summary>
    /// Returns the first item with that currency, or null if none has it.
    /// </summary>
    public InventoryItem GetInventoryItem(CurrencyType currencyType)
    {
        return m_inventoryItems.FirstOrDefault(e => e.CurrencyType == currencyType);
    }

    public List<InventoryItem> GetInventoryItems(CurrencyType currencyType)
    {
        return m_inventoryItems.Where(item => item.CurrencyType == currencyType).ToList();
    }

    public InventoryItem GetInventoryItem(PieceType pieceType)
    {
        return m_inventoryItems.FirstOrDefault(e => e.CurrentType == pieceType);
    }

    /// <summary>
    /// Filters on CurrentType, the item's piece type, whatever the parameter is called.
    /// </summary>
    public List<InventoryItem> GetInventoryItems(PieceType currencyType)
    {
        return m_inventoryItems.Where(item => item.CurrentType == currencyType).ToList();
    }

    /// <summary>
    /// Inventory drag sources carry this tag in PieceDragSourceDef.Tag. Returns null when no item
    /// has the tag.
    /// </summary>
    public InventoryItem GetInventoryItem(int tag)
    {
        return m_inventoryItems.FirstOrDefault(e => e.Tag == tag);
    }

    /// <summary>
    /// Gets the sibling components from the same GameObject. Init and the event handlers rely on
    /// these fields.
    /// </summary>
    public void Start()
    {
        m_settings = GetComponent<GameBoardSettings>();
        m_logicProcessor = GetComponent<LogicProcessor>();
        m_randomPiece = GetComponent<RandomPiece>();
        m_userInput = GetComponent<UserInput>();
        m_level = GetComponent<GameBoardLevel>();
        m_renderer = GetComponent<GameBoardRenderer>();
        m_tutorialController = GetComponent<TutorialController>();
    }

    /// <summary>
    /// Together with m_lastMoveCell, this drives the 1.5-second guard against sawing the same cell
    /// twice in CheckCanPlacePiece.
    /// </summary>
    private DateTime m_lastMoveTime = DateTime.UtcNow;
    private CellPoint m_lastMoveCell = new CellPoint(-1, -1);

    /// <summary>
    /// Unity runs Awake before Start, so listeners exist before the component fields are filled in.
    /// </summary>
    public void Awake()
    {
        EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent);
        EventDispatcher.Instance.AddListener<PieceReleaseEvent>(OnPieceReleaseEvent);
        EventDispatcher.Instance.AddListener<UndoMoveEvent>(OnUndoMoveEvent);
        EventDispatcher.Instance.AddListener<SaveUndoMovePointEvent>(OnSaveUndoMovePointEvent);
        EventDispatcher.Instance.AddListener<GameboardAnimationsCompletedEvent>(OnGameboardAnimationsCompletedEvent);
        EventDispatcher.Instance.AddListener<TapGameBoardWhenPieceSelectedEvent>(
            OnTapGameBoardWhenPieceSelectedEvent);
        EventDispatcher.Instance.AddListener<UnlockGameboarCellsEvent>(OnUnlockGameboarCellsEvent);
    }

    /// <summary>
    /// Removes the same seven listeners Awake added, so the global dispatcher keeps no handler of a
    /// destroyed board.
    /// </summary>
    public void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent);
        EventDispatcher.Instance.RemoveListener<PieceReleaseEvent>(OnPieceReleaseEvent);
        EventDispatcher.Instance.RemoveListener<UndoMoveEvent>(OnUndoMoveEvent);
        EventDispatcher.Instance.RemoveListener<SaveUndoMovePointEvent>(OnSaveUndoMovePointEvent);
        EventDispatcher.Instance.RemoveListener<GameboardAnimationsCompletedEvent>(OnGameboardAnimationsCompletedEvent);
        EventDispatcher.Instance.RemoveListener<TapGameBoardWhenPieceSelectedEvent>(
            OnTapGameBoardWhenPieceSelectedEvent);
        EventDispatcher.Instance.RemoveListener<UnlockGameboarCellsEvent>(OnUnlockGameboarCellsEvent);
    }

    /// <summary>
    /// With LockOtherCells set, every cell is locked first, so only the listed cells stay playable.
    /// Without it, the listed cells are only taken out of the locked set.
    /// </summary>
    private void OnUnlockGameboarCellsEvent(UnlockGameboarCellsEvent e)
    {
        if (e.LockOtherCells)
        {
            LockAllCells();
        }

        UnlockCells(e.Cells);
    }

    private void OnSaveUndoMovePointEvent(SaveUndoMovePointEvent e)
    {
    }

    private void OnUndoMoveEvent(UndoMoveEvent e)
    {
    }

    /// <summary>
    /// The timestamp is reset here, so the saw cooldown counts from the end of the board
    /// animations, not from the tap.
    /// </summary>
    private void OnGameboardAnimationsCompletedEvent(GameboardAnimationsCompletedEvent e)
    {
        m_lastMoveTime = DateTime.UtcNow;

        if (m_gameOverResult == GameOverResult.Success)
        {
            Logger.Log("CompleteGameWithSuccess from GameboardAnimationsCompletedEvent");

            // Moves-limit targets are left out. The win waits for every other target UI to report
            // its mission completed and its animation finished; with no other targets, All is true
            // on the first check.
            var targetUiObjects = FindObjectsOfType<TargetUIObject>().ToList();
            targetUiObjects.RemoveAll(item => item.MissionName == MissionName.MovesLimit);

            // Polls every 0.25 s, at 0, 0.25, 0.5 and so on, for up to 999999 loops, and kills
            // itself by id once the win fires. If the last target finishes at 0.6 s, the win fires
            // at the 0.75 s check.
            var animId = UniqueAnimationId.Get();
            DOTween.Sequence().AppendCallback(() =>
            {
                    var canWin = targetUiObjects.All(targetUiObject => targetUiObject.IsMissionCompletedAndAnimationFinished);

                    if (canWin)
                    {
                        CompleteGameWithSuccess();
                        DOTween.Kill(animId);
                    }
                })
                .AppendInterval(0.25f)
                .SetLoops(999999)
                .SetId(animId);
        }
    }

    /// <summary>
    /// A drop off the board or with no hovered cell only resets the drag sources.
    /// CheckCanPlacePiece may use an inventory item, so it is called only once a target cell
    /// exists.
    /// </summary>
    private void OnPieceDragDropEvent(PieceDragDropEvent e)
    {
        if (!m_userInput.IsGameBoardHover || !m_userInput.HoveredCell.HasValue)
        {
            EventDispatcher.Instance.Raise(new ResetDragSourcesEvent());
        }
        else if (CheckCanPlacePiece(e.Piece, e.Source, m_userInput.HoveredCell.Value))
        {
            AnalyticsEvents.DragAmount++;
            PlacePiece(e.Piece, e.Source, m_userInput.HoveredCell.Value);
        }
        else
        {
            EventDispatcher.Instance.Raise(new ResetDragSourcesEvent());
            GameSoundManager.PlayIncorrectEffect();
        }
    }

    /// <summary>
    /// Only Growing pieces react. When the chest soul on that cell is opened and the mission is in
    /// progress, the same piece is placed on its own cell with the OpenChest source, which runs a
    /// full logic step there.
    /// </summary>
    private void OnPieceReleaseEvent(PieceReleaseEvent e)
    {
        PieceType type = GetPieceAtCell(e.Point);
        Piece piece = PieceFactory.Instance.GetPieceAsPiece(type);
        if (piece.Behaviour == PieceBehaviour.Growing)
        {
            ChestSoul soul = (ChestSoul) m_souls[e.Point];
            if (soul != null)
            {
                if (soul.IsOpened() && GameManager.Instance.MissionController.Status == MissionStatus.InProgress)
                {
                    PlacePiece(piece, new PieceDragSourceDef {Id = PieceDragSource.OpenChest, Tag = 0}, e.Point);
                }
            }
            else
            {
                Logger.LogError("Growing piece without soul detected!");
            }
        }
    }

    private void OnTapGameBoardWhenPieceSelectedEvent(TapGameBoardWhenPieceSelectedEvent e)
    {
        bool done = false;
        if (e.Point != null)
        {
            if (CheckCanPlacePiece(e.Piece, e.Source, e.Point.Value))
            {
                done = true;
                // Only tap placements record the cell, so the saw repeat guard compares against
                // the last tapped cell.
                m_lastMoveCell = e.Point.Value;
                // The target's y gets the prefab's own y offset added. Travel time is distance
                // divided by 900, so 450 units take 0.5 s.
                Vector2 p = m_renderer.GetCellWorldPositionInUnits(e.Point.Value);
                p.y += PieceFactory.Instance.GetPiece(e.Piece.CurrentType).transform.position.y;
                var p0 = e.Piece.transform.position;
                var p1 = new Vector3(p.x, p.y, e.Piece.transform.position.z);
                var distance = System.Math.Abs(Vector3.Distance(p0, p1));
                var dt = distance / 900;
                EventDispatcher.Instance.Raise(new MoveSelectedPieceToPositionEvent()
                {
                    Dt = dt,
                    Position = p,
                    Source = e.Source
                });
                EventDispatcher.Instance.Raise(new AutocollectAllResourecesEvent());
                // Input stays off while the piece flies and comes back on after PlacePiece runs at
                // the end of the delay.
                InputController.Instance.InputEnabled = false;
                DOTween.Sequence().AppendInterval(dt).AppendCallback(() =>
                {
                    AnalyticsEvents.TapAmount++;
                    PlacePiece(e.Piece, e.Source, e.Point.Value);
                    InputController.Instance.InputEnabled = true;
                });
            }
            else
            {
                EventDispatcher.Instance.Raise(new ResetDragSourcesEvent());
            }
        }
        else
        {
            EventDispatcher.Instance.Raise(new ResetDragSourcesEvent());
        }

        // A missing point and a refused cell both play the error sound.
        if (!done)
        {
            GameSoundManager.PlayIncorrectEffect();
        }
    }

    /// <summary>
    /// Every board rule is checked before the two steps with side effects, shop payment and
    /// inventory Use, so a refused cell spends nothing. A true result may mean an inventory use has
    /// already been spent.
    /// </summary>
    private bool CheckCanPlacePiece(Piece piece, PieceDragSourceDef source, CellPoint p)
    {
        // An opened chest during an in-progress mission refuses the drop and sets the chest-open
        // sound flag on the way out.
        if (m_souls.ContainsKey(p) && m_souls[p] is ChestSoul)
        {
            ChestSoul soul = (ChestSoul) m_souls[p];
            if (soul != null && soul.IsOpened() && GameManager.Instance.MissionController.Status == MissionStatus.InProgress)
            {
                GameSoundManager.IsChestOpen = true;

                return false;
            }
        }

        if (m_lockedCells.Contains(p))
        {
            return false;
        }

        if (m_logicMatrix[p.x, p.y] == PieceType.Wall) //Wall cell
        {
            return false;
        }

        // A saw on a fogged cell skips every content check below: free or occupied, fog,
        // helicopter resistance, saw usability, cooldown and crystal. A wall or locked cell was
        // already refused above.
        bool isSawOnFogCell = m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar) &&
                              piece.CurrentType == PieceType.Saw;
        if (!isSawOnFogCell)
        {
            // FreeCell pieces need a Free cell, and OccupiedCell pieces need any cell that is not
            // Free.
            if (m_logicMatrix[p.x, p.y] != PieceType.Free && piece.DropTarget == PieceDropTarget.FreeCell) //Non free cell for nonstorage
            {
                return false;
            }

            if (m_logicMatrix[p.x, p.y] == PieceType.Free && piece.DropTarget == PieceDropTarget.OccupiedCell
            ) //Non free cell for storage
            {
                return false;
            }

            if (m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar) &&
                piece.CurrentType != PieceType.Saw) //FogOfWar for driling
            {
                return false;
            }

            // Resistance is read from the piece type already on the target cell.
            var pieceOnCell = PieceFactory.Instance.GetPieceAsPiece(m_logicMatrix[p.x, p.y]);
            if (piece.CurrentType == PieceType.Helicopter && pieceOnCell.HelicopterResist) //Helicopter resist check
            {
                return false;
            }

            if (piece.CurrentType == PieceType.Saw)
            {
                if (!IsCanUseSawAtCell(p))
                {
                    return false;
                }

                // Sawing the last tapped cell again within 1.5 s of the last animation end is
                // refused. With the end at t = 0, a retry at 1.0 s fails and one at 2.0 s passes.
                if (p.Equals(m_lastMoveCell) && DateTime.UtcNow - m_lastMoveTime < TimeSpan.FromSeconds(1.5))
                {
                    return false;
                }

            }

            // The crystal is allowed only where LogicProcessor finds it could complete a match,
            // given the current grids.
            if (piece.CurrentType == PieceType.Crystal
                && !m_logicProcessor.IsCanMatchUsingCrystalAtPoint(p, m_logicMatrix, m_modifiersMatrix))
            {
                return false;
            }
        }

        // Charges the price of the enclosing ShopItem through CurrencyHelper.TryPay.
        if (source.Id == PieceDragSource.Shop)
        {
            var price = piece.gameObject.GetComponentInParent<ShopItem>().Price;
            var paymentCode = CurrencyHelper.TryPay(price, false, false, "inventory");
            if (paymentCode != PaymentResult.Success)
            {
                Logger.LogError("Not enought resources to place piece from store!");
            }
        }

        // The inventory item is found by the source tag. Use returning false refuses the
        // placement.
        if (source.Id == PieceDragSource.Inventory)
        {
            InventoryItem item = GetInventoryItem(source.Tag);
            if (!item.Use())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Passes the board's current grids and souls to the static LogicProcessor rule.
    /// </summary>
    public bool IsCanUseSawAtCell(CellPoint p)
    {
        return global::LogicProcessor.IsCanUseSawAtCell(p, m_logicMatrix, m_modifiersMatrix, m_souls);
    }

    /// <summary>
    /// The helicopter gets neither sound nor particle. Every type not named in the switch gets the
    /// placement particle and sound.
    /// </summary>
    private void PlacePiece(Piece piece, PieceDragSourceDef source, CellPoint p)
    {
        switch (piece.CurrentType)
        {
            case PieceType.Crystal:
                SoundManager.PlaySound(Sounds.PIECE_CRYSTAL);
                break;
            case PieceType.Saw:
                SoundManager.PlaySound(Sounds.PIECE_SAW);
                break;
            case PieceType.Helicopter:
                break;
            default:
                m_renderer.ShowParticleAtCell(p, ParticleNames.PieceEstablish);
                GameSoundManager.PlayInstallationFiguresEffect();
                break;
        }

        // Tutorial and levitation highlights are cleared and every lock is dropped before Step, so
        // those apply only to the move that just ended.
        EventDispatcher.Instance.Raise(new ClearClearAllTutorialCellsEvent());
        EventDispatcher.Instance.Raise(new ClearAllLevitationCellsEvent());
        UnlockAllCells();
        // Step may rewrite the grids and souls through ref and sets the levitation flag that the
        // situation check reads right after.
        m_logicProcessor.Step(source, piece, p, ref m_logicMatrix, ref m_modifiersMatrix, ref m_souls,
            out m_isLevitationOnLastStep);
        global::LogicProcessor.PrintLogicMatrix(m_logicMatrix, string.Empty);
        CheckAndProcessSituationOnField();
    }

    /// <summary>
    /// Returns false only when play goes on. A win, a board with no possible move (also when a
    /// storage tutorial before step 4 holds back the fail) and out-of-moves all return true.
    /// </summary>
    public bool CheckAndProcessSituationOnField()
    {
        bool enqueueNE = true;
        if (CheckSuccess())
        {
            Logger.Log("Win!");
            GameOverWin();
            enqueueNE = true;
        }
        else
        {
            m_lastFieldSituation = GetSituationOnField();
            string situation = m_lastFieldSituation.PrettyPrint();
            Logger.Log("FieldSituation: " + situation);
            if (!m_lastFieldSituation.Has(FieldSituation.CanDoSomeMove))
            {
                Logger.Log("Can't do move!");
                // While the storage tutorial is before step 4, a board with no move does not end
                // the game.
                var tut = m_tutorialController.GetCurrentTutorial();
                if (tut != null && tut is TutorialStorage && tut.GetStep() < 4)
                {
                }
                else
                {
                    GameOverFail(GameOverReason.OutOfFreeCells);
                }
            }
            else
            {
                ShowRemaindersAboutRegionsIfNeeded(m_lastFieldSituation);
                // A failed mission status ends the game only when the last step produced no
                // levitation.
                if (CheckMissionFailed() && !IsLevitationOnLastStep)
                {
                    Logger.Log("Mission failed!");
                    GameOverFail(GameOverReason.OutOfMoves);
                }
                else
                {
                    // The cells killer advances only on a continuing step with no levitation in
                    // progress.
                    if (m_cellsKiller != null && !m_lastFieldSituation.Has(FieldSituation.LevitationInProgress))
                    {
                        m_cellsKiller.NextStep(m_lastFieldSituation);
                    }

                    enqueueNE = false;
                }
            }
        }

        return enqueueNE;
    }

    public void ShowRemaindersAboutRegionsIfNeeded()
    {
        ShowRemaindersAboutRegionsIfNeeded(GetSituationOnField());
    }

    /// <summary>
    /// The arrow is shown or hidden only when the item currently holds a piece.
    /// </summary>
    private void ToggleArrowForInventory(CurrencyType currencyType, bool isEnabled)
    {
        InventoryItem inventoryItem = GetInventoryItem(currencyType);
        if (inventoryItem.GetPiece() != null)
        {
            if (isEnabled)
            {
                inventoryItem.ShowArrow();
            }
            else
            {
                inventoryItem.HideArrow();
            }
        }
    }

    /// <summary>
    /// Both arrows are hidden first, then at most one hint is shown. There is none when any
    /// fog-free free cell exists. An empty storage takes priority over the saw. A saw hint points
    /// at the storage if it holds a saw, otherwise at the saw inventory item.
    /// </summary>
    public void ShowRemaindersAboutRegionsIfNeeded(FieldSituation fs)
    {
        m_storage.HideArrow();
        ToggleArrowForInventory(CurrencyType.PgotSaw, false);

        if (fs.Has(FieldSituation.FreeCellsWithoutFog))
        {
            //do noithing
            return;
        }

        if (fs.Has(FieldSituation.CanUseStorage))
        {
            // The storage tutorial starts only while the stored user value is still 0, its
            // default.
            if (Config.UserManager.Instance.GetValue("TutorialStorageState", 0) == 0)
            {
                m_tutorialController.RunStorageTutorial(false);
            }

            m_storage.ShowArrow();
        }
        else if (fs.Has(FieldSituation.CanUseSaw))
        {
            if (m_storage != null && m_storage.GetContainedPieceType() == PieceType.Saw)
            {
                m_storage.ShowArrow();
            }
            else
            {
                ToggleArrowForInventory(CurrencyType.PgotSaw, true);
            }
        }
    }

    /// <summary>
    /// Acts only after a win. The callback runs on the sequence's first update, unlocking a life
    /// and raising the level-complete event with the level's rewards.
    /// </summary>
    private void CompleteGameWithSuccess()
    {
        if (m_gameOverResult == GameOverResult.Success)
        {
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    LifeController.Instance.UnlockLife();
                    EventDispatcher.Instance.Raise(new LevelCompletedShowBoberEvent() {Rewards = m_level.LevelConfig.Rewards});
                });

        }
    }

    /// <summary>
    /// Every cell is locked before the game-over event, so no further placement passes
    /// CheckCanPlacePiece.
    /// </summary>
    private void GameOverWin()
    {
        Logger.Log("GameOverWin");
        LockAllCells();
        m_gameOverResult = GameOverResult.Success;
        EventDispatcher.Instance.Raise(new GameOverEvent() {Result = GameOverResult.Success});
    }

    private void GameOverFail(GameOverReason reason)
    {
        Logger.Log("GameOverFail: " + reason);
        m_gameOverResult = GameOverResult.Fail;
        EventDispatcher.Instance.Raise(new GameOverEvent() {Result = GameOverResult.Fail});
        // The two PrependInterval calls add up to 1.5 s before the callback. Resources are then
        // auto-collected, and LevelFailedEvent is raised when the sequence completes right after.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                EventDispatcher.Instance.Raise(new AutocollectAllResourecesEvent());
            })
            .PrependInterval(0.5f)
            .PrependInterval(1f)
            .OnComplete(()=>
            {
                EventDispatcher.Instance.Raise(new LevelFailedEvent
                {
                    Reason = reason
                });
            });

    }

    private bool CheckMissionFailed()
    {
        return GameManager.Instance.MissionController.Status == MissionStatus.Failed;
    }

    private bool CheckSuccess()
    {
        return GameManager.Instance.MissionController.Status == MissionStatus.Success;
    }

    /// <summary>
    /// Preview mode only suppresses the level-start analytics. The spawn sequences are sent before
    /// the respawn update, so the first respawn piece follows the level's sequence.
    /// </summary>
    public void Init(bool previewMode)
    {
        m_previewMode = previewMode;
        GameManager.Instance.GameBoard = this;
        FillGameBoard(m_level.FieldIndex);

        if (m_level.LevelConfig.CellsKillerDef != null)
        {
            CreateCellsKiller();
        }

        EventDispatcher.Instance.Raise(new RespawnSetSpawnSequence {
            FirstDropSequence = m_level.LevelConfig.FirstDropSequence,
            SecondDropSequence = m_level.LevelConfig.SecondDropSequence,
            SequenceSwitch = m_level.LevelConfig.DropSequenceSwitch,
            CustomDropWeights = m_level.LevelConfig.CustomDropWeights,
        });

        EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent());

        if (!m_previewMode)
        {
            AnalyticsEvents.SendLevelStart(GameManager.Instance.CurrentLevel, GameManager.Instance.CurrentStage,
                AnalyticsDetails3.Start);
        }
    }

    /// <summary>
    /// The elements are value types, so the clone can be changed without touching the live grid.
    /// </summary>
    public PieceType[,] GetLogicMatrixClone()
    {
        return (PieceType[,]) m_logicMatrix.Clone();
    }

    public CellModifierType[,] GetModifiersMatrixClone()
    {
        return (CellModifierType[,]) m_modifiersMatrix.Clone();
    }

    public Dictionary<object, PieceSoul> GetSoulsDictionaryClone()
    {
        return m_souls.Clone();
    }

    public PieceType GetPieceAtCell(CellPoint p)
    {
        return m_logicMatrix[p.x, p.y];
    }

    private void AddPieceToBoard(PieceType pieceType, CellPoint point)
    {
        m_logicMatrix[point.x, point.y] = pieceType;
    }

    private void RemovePieceFromBoard(CellPoint p)
    {
        m_logicMatrix[p.x, p.y] = PieceType.Free;
    }

    /// <summary>
    /// Removing and then adding leaves the cell holding newPieceType, the same as writing it
    /// directly.
    /// </summary>
    private void UpgradePieceOnBoard(CellPoint p, PieceType newPieceType)
    {
        RemovePieceFromBoard(p);
        AddPieceToBoard(newPieceType, p);
    }

    /// <summary>
    /// The respawn piece is the only entry in the available set. Storage counts as a move when
    /// empty; a saw in storage, in respawn or in any inventory item with a count above zero enables
    /// saw checks.
    /// </summary>
    public FieldSituation GetSituationOnField()
    {
        FieldSituation result = FieldSituation.Standard;

        // Adding respawn piece
        var availablePieceTypes = new HashSet<PieceType> {m_respawn.GetContainedPieceType()};

        if (m_isLevitationOnLastStep)
        {
            result = result.Add(FieldSituation.LevitationInProgress);
        }

        bool canUseSaw = false;
        if (m_storage != null)
        {
            if (m_storage.GetContainedPieceType() == PieceType.None)
            {
                result = result.Add(FieldSituation.CanUseStorage);
            }
            else if (m_storage.GetContainedPieceType() == PieceType.Saw)
            {
                canUseSaw = true;
            }
        }

        // True when at least one helicopter inventory item has a count above zero.
        bool hasAnyHelicoper = GetInventoryItems(PieceType.Helicopter).Count(e => e.AvailableCount > 0) > 0;

        if (!canUseSaw)
        {
            canUseSaw = availablePieceTypes.Contains(PieceType.Saw)
                        || GetInventoryItems(PieceType.Saw).Count(e => e.AvailableCount > 0) > 0;
        }

        bool hasFreeCells = false;
        for (int i = 0; i < m_logicMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < m_logicMatrix.GetLength(1); j++)
            {
                PieceType currPieceType = m_logicMatrix[i, j];
                CellModifierType currCellModifierType = m_modifiersMatrix[i, j];
                // On the first fog-free free cell the scan stops, before the saw and helicopter
                // checks for that cell, so later cells add no flags.
                if (currPieceType == PieceType.Free && !currCellModifierType.Has(CellModifierType.FogOfWar))
                {
                    //Можем поставить любую фигурку
                    result = result.Add(FieldSituation.FreeCellsWithoutFog);
                    hasFreeCells = true;
                    break;
                }

                if (canUseSaw && currCellModifierType.Has(CellModifierType.FogOfWar))
                {
                    result = result.Add(FieldSituation.CanUseSaw);
                }

                if (canUseSaw && currPieceType != PieceType.Wall && currPieceType != PieceType.Free)
                {
                    result = result.Add(FieldSituation.CanUseSaw);
                }

                if (hasAnyHelicoper && currPieceType != PieceType.Wall && currPieceType != PieceType.Free &&
                    !currCellModifierType.Has(CellModifierType.FogOfWar))
                {
                    result = result.Add(FieldSituation.CanUseHelicopter);
                }
            }

            if (hasFreeCells)
            {
                break;
            }
        }


        // A helicopter alone does not count as a move. On a full board with no storage or saw,
        // CanUseHelicopter may be set while CanDoSomeMove is not, and the game fails.
        if (result.Has(FieldSituation.CanUseStorage) || result.Has(FieldSituation.CanUseSaw) ||
            result.Has(FieldSituation.FreeCellsWithoutFog))
        {
            result = result.Add(FieldSituation.CanDoSomeMove);
        }

        return result;
    }

    private void FillGameBoard(int fieldIndex)
    {
        // Both grids are taken from the level config by reference, not copied, so in-place writes
        // here and in Step go into the config's arrays.
        m_modifiersMatrix = m_level.LevelConfig.CellModifiers;
        m_logicMatrix = m_level.LevelConfig.Fields[fieldIndex];

        m_souls = new Dictionary<object, PieceSoul>();
        // Each config entry names its soul class under the "type" key. The instance is built with
        // Activator, which needs a parameterless constructor, and is then initialised from the
        // same entry.
        foreach (var keyValuePair in m_level.LevelConfig.Souls)
        {
            Type type = keyValuePair.Value.GetValue<Type>("type");
            var soul = (PieceSoul) Activator.CreateInstance(type);
            soul.Init(keyValuePair.Value);
            m_souls.Add(keyValuePair.Key, soul);
        }

        List<CellPoint> freePoints = new List<CellPoint>();
        for (var i = 0; i < m_settings.FieldWidth; i++)
        {
            for (var j = 0; j < m_settings.FieldHeight; j++)
            {
                if (m_logicMatrix[i, j] == PieceType.Free)
                {
                    freePoints.Add(new CellPoint(i, j));
                }
            }
        }

        // The cast truncates: 25 percent of 40 free cells fills 10, and 25 percent of 10 fills 2.
        // Each chosen cell is removed from the list, so no cell is filled twice.
        int numCellsForFill = (int) ((m_level.LevelConfig.AutoFillPercent/100.0f)*freePoints.Count);
        if (numCellsForFill > 0)
        {
            for (int i = 0; i < numCellsForFill; i++)
            {
                int rndIdx = RandomUtils.IntRange(0, freePoints.Count);
                CellPoint cp = freePoints[rndIdx];
                freePoints.RemoveAt(rndIdx);
                m_logicMatrix[cp.x, cp.y] = m_randomPiece.GetRandomPieceTypeForFillGameBoard();
            }
        }


        // The renderer is synced only after the grids are final, autofill included.
        m_renderer.SyncLogicAndView(false);
        global::LogicProcessor.PrintLogicMatrix(m_logicMatrix, "FillGameBoard");
    }

    public void LockCell(CellPoint p)
    {
        m_lockedCells.Add(p);
    }

    public void LockCells(List<CellPoint> cells)
    {
        foreach (CellPoint cell in cells)
        {
            m_lockedCells.Add(cell);
        }
    }

        public void UnlockCells(List<CellPoint> cells)
    {
        foreach (CellPoint cell in cells)
        {
            m_lockedCells.Remove(cell);
        }
    }

    public void UnlockCell(CellPoint p)
    {
        m_lockedCells.Remove(p);
    }

    /// <summary>
    /// Covers the full width by height grid from settings, including wall cells.
    /// </summary>
    public void LockAllCells()
    {
        for (int i = 0; i < m_settings.FieldWidth; i++)
        {
            for (int j = 0; j < m_settings.FieldHeight; j++)
            {
                LockCell(new CellPoint(i, j));
            }
        }
    }

    public void UnlockAllCells()
    {
        m_lockedCells.Clear();
    }

    public bool IsCellLocked(CellPoint p)
    {
        return m_lockedCells.Contains(p);
    }

    public CellModifierType GetCellModifiers(CellPoint cellPoint)
    {
        return m_modifiersMatrix[cellPoint.x, cellPoint.y];
    }

    /// <summary>
    /// Passes every cell. ClearFogAtCells keeps only the fogged ones, so a board without fog just
    /// calls onComplete after the delay.
    /// </summary>
    public void ClearAllFog(float delayBeforeAnimation, UnityAction onComplete)
    {
        List<CellPoint> cells = new List<CellPoint>();
        for (int i = 0; i < m_settings.FieldWidth; i++)
        {
            for (int j = 0; j < m_settings.FieldHeight; j++)
            {
                cells.Add(new CellPoint(i, j));
            }
        }

        ClearFogAtCells(cells, delayBeforeAnimation, onComplete);
    }

    /// <summary>
    /// Lifts the fog from those of the cells that have it, then after the delay plays the clearing
    /// animation, which calls onComplete when it ends (at once when no cell had fog).
    /// </summary>
    public void ClearFogAtCells(List<CellPoint> cells, float delayBeforeAnimation, UnityAction onComplete)
    {
        // The fog bit is cleared at once, so logic sees the cells unfogged during the delay before
        // the animation. The HashSet keeps a duplicate cell from being animated twice.
        var points = new HashSet<CellPoint>();
        foreach (var p in cells)
        {
            if (m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar))
            {
                m_modifiersMatrix[p.x, p.y] &= ~CellModifierType.FogOfWar;
                points.Add(p);
            }
        }

        DOTween.Sequence().AppendInterval(delayBeforeAnimation).AppendCallback(() =>
        {
            if (points.Count > 0)
            {
                // A null onComplete is replaced by an empty action, so the animation always gets a
                // callback.
                m_renderer.Animate(new GameBoardAnimationClearFog {Points = points, CustomOnCompleteCallback = onComplete ?? (() => { })});
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void ForcePlaceLevitatingPiece()
    {
        EventDispatcher.Instance.Raise(new ForcePlaceFlyingPiece());
        GameSoundManager.PlayButtonClickEffect();
    }

    /// <summary>
    /// CellsKiller is added at runtime as a component on this GameObject. Its view is switched on
    /// only when one is assigned.
    /// </summary>
    private void CreateCellsKiller()
    {
        m_cellsKiller = gameObject.AddComponent<CellsKiller>();
        m_cellsKiller.Init(m_level.LevelConfig.CellsKillerDef, m_cellsKillerView);
        if (m_cellsKillerView != null)
        {
            m_cellsKillerView.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turning the cell into Wall makes both placement checks and situation scans treat it as
    /// unusable from now on.
    /// </summary>
    public void RemoveCellFromField(CellPoint p)
    {
        m_logicMatrix[p.x, p.y] = PieceType.Wall;
        m_renderer.RemovePieceFromBoard(p, true);
    }
}
