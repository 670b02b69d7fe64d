using System;
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Owner of the level being played: which level and stage, the board objects, the missions, the
/// moves made and the boosters used in this attempt, and the level's end:
/// - a win (LevelCompletedShowBoberEvent from the board, or LevelCompletedShowDialogEvent from the
///   targets panel) saves the stage as completed with its score, reports it and shows WellDone, which leads
///   through WinSceneDialog (ShowWinScene) to LevelCompleted (CreateLevelCompletedDialog); when
///   that closes, the map is loaded with a completed ReturnToMapDef carrying the rewards (the level's, and
///   the resources collected on the board without being credited there, as cargo);
/// - a loss (LevelFailedEvent) counts the attempt and opens the shop's offer for the reason (buy
///   moves, or a saw when no cell is free); refusing it opens DialogLevelFailed (DialogShop does).
/// GameLoader starts a level through StartLevel.
/// </summary>
public class GameManager
{
    private static GameManager s_instance;

    private readonly MissionController m_missionController;
    private readonly HashSet<CurrencyType> m_usedBoosters = new HashSet<CurrencyType>();
    private readonly Dictionary<CurrencyType, int> m_collected = new Dictionary<CurrencyType, int>();

    private GameBoard m_gameBoard;
    private GameBoardRenderer m_gameBoardRenderer;
    private LevelData m_currentLevel;
    private string m_currentLevelId;
    private int m_currentStage;
    private int m_moves;
    private int m_score;
    private bool m_extraMovesPurchased;
    private bool m_isTutorialInitialized;
    private GameOverResult m_gameOverResult;
    private bool m_isWinSequenceStarted;
    private List<Price> m_rewards;
    private WinSceneHelper m_winSceneHelper;

    private GameManager()
    {
        LeakWatcher.Instance.Ctor(this);
        m_missionController = new MissionController();
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
        EventDispatcher.Instance.AddListener<ScoreEarnedEvent>(OnScoreEarnedEvent);
        EventDispatcher.Instance.AddListener<MovesPurchasedEvent>(OnMovesPurchasedEvent);
        EventDispatcher.Instance.AddListener<ReviveEvent>(OnReviveEvent);
        EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOverEvent);
        EventDispatcher.Instance.AddListener<SpawnPiecesAnimationEnd>(OnSpawnPiecesAnimationEnd);
        EventDispatcher.Instance.AddListener<LevelCompletedShowBoberEvent>(OnLevelCompletedShowBoberEvent);
        EventDispatcher.Instance.AddListener<LevelCompletedShowDialogEvent>(OnLevelCompletedShowDialogEvent);
        EventDispatcher.Instance.AddListener<LevelFailedEvent>(OnLevelFailedEvent);
        EventDispatcher.Instance.AddListener<UpdateResourceValueVirtualEvent>(OnUpdateResourceValueVirtualEvent);
    }

    ~GameManager()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public static GameManager Instance
    {
        get { return s_instance ?? (s_instance = new GameManager()); }
    }

    public GameBoard GameBoard
    {
        get { return m_gameBoard; }
        set { m_gameBoard = value; }
    }

    public GameBoardRenderer GameBoardRenderer
    {
        get { return m_gameBoardRenderer; }
        set { m_gameBoardRenderer = value; }
    }

    public MissionController MissionController
    {
        get { return m_missionController; }
    }

    /// <summary>
    /// The level being played; null outside a level or for a level the map does not know.
    /// </summary>
    public LevelData CurrentLevel
    {
        get { return m_currentLevel; }
    }

    public string CurrentLevelId
    {
        get { return m_currentLevelId; }
    }

    public int CurrentStage
    {
        get { return m_currentStage; }
    }

    /// <summary>
    /// Moves made in this attempt (placements from levitation and chest openings are not moves).
    /// </summary>
    public int Moves
    {
        get { return m_moves; }
    }

    /// <summary>
    /// Score earned in this attempt.
    /// </summary>
    public int Score
    {
        get { return m_score; }
    }

    public bool IsShopOpened
    {
        get { return UnityEngine.Object.FindObjectOfType<DialogShop>() != null; }
    }

    public bool IsRestartLevel { get; set; }

    public bool IsAbandonLevel { get; set; }

    public bool ExtraMovesPurchased
    {
        get { return m_extraMovesPurchased; }
    }

    public TutorialController TutorialController
    {
        get { return m_gameBoard != null ? m_gameBoard.TutorialController : null; }
    }

    public bool IsUsedAnyBoosters
    {
        get { return m_usedBoosters.Count > 0; }
    }

    public bool IsGameOver
    {
        get { return m_gameOverResult != GameOverResult.Unknown; }
    }

    public GameOverResult GameOverResult
    {
        get { return m_gameOverResult; }
    }

    /// <summary>
    /// Resets the attempt for a level and stage; the board's level is loaded after this (loading
    /// fills the missions).
    /// </summary>
    public void StartLevel(string levelId, int stage)
    {
        m_currentLevelId = levelId;
        m_currentStage = stage;
        m_currentLevel = FindLevel(levelId);
        m_moves = 0;
        m_score = 0;
        m_extraMovesPurchased = false;
        IsRestartLevel = false;
        IsAbandonLevel = false;
        m_isTutorialInitialized = false;
        m_gameOverResult = GameOverResult.Unknown;
        m_isWinSequenceStarted = false;
        m_rewards = null;
        m_winSceneHelper = null;
        m_usedBoosters.Clear();
        m_collected.Clear();
        m_gameBoard = null;
        m_gameBoardRenderer = null;
        m_missionController.ClearMissions();
        Logger.LogFormat("GameManager: level {0}, stage {1}", levelId, stage);
    }

    public void SetUsedBooster(CurrencyType currencyType)
    {
        m_usedBoosters.Add(currencyType);
    }

    public bool IsBoosterUsed(CurrencyType currencyType)
    {
        return m_usedBoosters.Contains(currencyType);
    }

    /// <summary>
    /// Turns the pieces left on the board into coins (WinSceneDialog's scene).
    /// </summary>
    public WinSceneHelper ShowWinScene()
    {
        m_winSceneHelper = new WinSceneHelper();
        m_winSceneHelper.CalculateAndShowScene(m_gameBoard, m_gameBoardRenderer);
        return m_winSceneHelper;
    }

    /// <summary>
    /// Shows LevelCompleted with the level's rewards and what was collected (it credits them); when it
    /// has closed, the map is loaded with the completed stage.
    /// </summary>
    public void CreateLevelCompletedDialog()
    {
        foreach (var collected in m_collected)
        {
            m_rewards.Add(new Price { Currency = collected.Key, Amount = collected.Value });
        }
        var dialog = LevelCompleted.CreateAndShow(m_rewards);
        dialog.AddCallbackOnEvent(DialogState.EndHideAnimation, () => ReturnToMap(true));
    }

    /// <summary>
    /// Loads the map with a ReturnToMapDef for the current stage (with the rewards when completed).
    /// </summary>
    public void ReturnToMap(bool isCompleted)
    {
        var def = new ReturnToMapDef
        {
            IsCompleted = isCompleted,
            LevelId = m_currentLevelId,
            Stage = m_currentStage,
            Rewards = isCompleted ? m_rewards : null
        };

        ScenesManager.Instance.LoadScene(Scenes.Map, new Dictionary<object, object>
        {
            {GlobalParams.ReturnToMapDef, def}
        });
    }

    private static LevelData FindLevel(string levelId)
    {
        try
        {
            return LevelsController.Instance.GetLevelById(levelId);
        }
        catch (Exception e)
        {
            Logger.LogWarning("GameManager: unknown level " + levelId + ": " + e.Message);
            return null;
        }
    }

    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        if (!e.PiecePlacedFromLevitation && !e.OpenChest)
        {
            m_moves++;
        }
    }

    private void OnScoreEarnedEvent(ScoreEarnedEvent e)
    {
        m_score += e.amount;
    }

    private void OnMovesPurchasedEvent(MovesPurchasedEvent e)
    {
        m_extraMovesPurchased = true;
    }

    private void OnReviveEvent(ReviveEvent e)
    {
        if (m_gameOverResult == GameOverResult.Fail)
        {
            m_gameOverResult = GameOverResult.Unknown;
        }
    }

    private void OnGameOverEvent(GameOverEvent e)
    {
        m_gameOverResult = e.Result;
    }

    /// <summary>
    /// The board's pieces have appeared: the level's tutorial starts (once per attempt).
    /// </summary>
    private void OnSpawnPiecesAnimationEnd(SpawnPiecesAnimationEnd e)
    {
        if (m_isTutorialInitialized || m_gameBoard == null)
        {
            return;
        }

        m_isTutorialInitialized = true;
        EventDispatcher.Instance.Raise(new TutorialInitEvent());
    }

    private void OnLevelCompletedShowBoberEvent(LevelCompletedShowBoberEvent e)
    {
        StartWinSequence(e.Rewards);
    }

    private void OnLevelCompletedShowDialogEvent(LevelCompletedShowDialogEvent e)
    {
        StartWinSequence(e.Rewards);
    }

    private void StartWinSequence(List<Price> rewards)
    {
        if (m_isWinSequenceStarted || m_currentLevelId == null)
        {
            return;
        }

        m_isWinSequenceStarted = true;
        m_rewards = new List<Price>(rewards ?? (m_gameBoard != null ? m_gameBoard.Level.LevelConfig.Rewards : new List<Price>()));
        SaveCompletedStage();
        if (m_currentLevel != null)
        {
            AnalyticsEvents.SendLevelStart(m_currentLevel, m_currentStage, AnalyticsDetails3.Success);
            AnalyticsEvents.SendTapDragEvent(m_currentLevel, m_currentStage, true);
        }

        WellDone.CreateAndShow();
    }

    private void SaveCompletedStage()
    {
        if (m_currentLevel == null)
        {
            Logger.LogWarning("GameManager: level " + m_currentLevelId + " is not on the map, nothing saved");
            return;
        }

        var stageData = LevelsController.Instance.GetStageData(m_currentLevelId, m_currentStage);
        if (stageData != null && m_score > stageData.ScoreRecord)
        {
            stageData.ScoreRecord = m_score;
        }

        LevelsController.Instance.SetStageCompleted(m_currentLevelId, m_currentStage, m_score);
    }

    /// <summary>
    /// A resource collected on the board without being credited (a cargo) comes with the win's rewards.
    /// </summary>
    private void OnUpdateResourceValueVirtualEvent(UpdateResourceValueVirtualEvent e)
    {
        int amount;
        m_collected.TryGetValue(e.Currency, out amount);
        m_collected[e.Currency] = amount + e.Delta;
    }

    private void OnLevelFailedEvent(LevelFailedEvent e)
    {
        if (m_currentLevel != null)
        {
            var attempts = LevelsController.Instance.GetStageAttempts(m_currentLevelId, m_currentStage);
            LevelsController.Instance.SetStageAttempts(m_currentLevelId, m_currentStage, attempts + 1);
        }

        switch (e.Reason)
        {
            case GameOverReason.OutOfMoves:
                DialogShop.CreateAndShow(ShopType.OutOfMoves);
                break;
            case GameOverReason.OutOfFreeCells:
                DialogShop.CreateAndShow(ShopType.OutOfCells);
                break;
            default:
                DialogLevelFailed.CreateAndShow(false);
                break;
        }
    }
}
