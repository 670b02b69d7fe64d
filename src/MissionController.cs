using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sellevo.Core;

/// <summary>
/// The current level's missions (read from its file by LevelConfig) and their counting:
/// MovesLimit goes down by one for each move (a placement from levitation or a chest opening is
/// not a move) and up by bought moves; Score adds the earned score; Build_&lt;PieceType&gt; counts
/// each piece of that type that appears on the board; Collect_&lt;CurrencyType&gt; adds the bonuses
/// of that currency a move drops. It listens at high priority, so other listeners of these events
/// see the counts already updated. The level is won when every Success mission is reached, and
/// lost when a Fail mission is reached first.
/// </summary>
public class MissionController
{
    private readonly Dictionary<string, Mission> m_missions = new Dictionary<string, Mission>();
    private bool m_isWinCheckPending;

    public MissionController()
    {
        LeakWatcher.Instance.Ctor(this);
        EventDispatcher.Instance.AddListener<ForceCompleteAllMissionsEvent>(OnForceCompleteAllMissionsEvent);
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<ScoreEarnedEvent>(OnScoreEarnedEvent, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<PieceBuildedEvent>(OnPieceBuildedEvent, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<BonusesDroppedEvent>(OnBonusesDroppedEvent, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<MovesPurchasedEvent>(OnMovesPurchasedEvent, ListnerPriority.High);
        EventDispatcher.Instance.AddListener<MissionUpdatedEvent>(OnMissionUpdatedEvent, ListnerPriority.Low);
    }

    ~MissionController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public Dictionary<string, Mission> Missions
    {
        get { return m_missions; }
    }

    public MissionStatus Status
    {
        get
        {
            var successMissions = m_missions.Values.Where(m => m.TargetAction == MissionTargetAction.Success).ToList();
            if (successMissions.Count > 0 && successMissions.All(m => m.GetStatus() == MissionStatus.Success))
            {
                return MissionStatus.Success;
            }

            if (m_missions.Values.Any(m => m.GetStatus() == MissionStatus.Failed))
            {
                return MissionStatus.Failed;
            }

            return MissionStatus.InProgress;
        }
    }

    public void ClearMissions()
    {
        m_missions.Clear();
        m_isWinCheckPending = false;
    }

    public void AddMission(Mission mission)
    {
        m_missions[mission.Name] = mission;
    }

    /// <summary>
    /// The mission of that name, else the first of that kind (the widgets and TutorialTap ask for
    /// "Build" where the level holds "Build_A3").
    /// </summary>
    public Mission GetMission(string name)
    {
        Mission mission;
        if (name == null)
        {
            return null;
        }
        return m_missions.TryGetValue(name, out mission) ? mission : m_missions.Values.FirstOrDefault(m => m.Name.StartsWith(name + "_"));
    }

    public Mission GetMission(MissionName name)
    {
        return GetMissionWithType(name);
    }

    /// <summary>
    /// The first mission of a kind: its name is the kind or starts with "&lt;kind&gt;_".
    /// </summary>
    public Mission GetMissionWithType(MissionName type)
    {
        var kind = type.ToString();
        return m_missions.Values.FirstOrDefault(m => m.Name == kind || m.Name.StartsWith(kind + "_"));
    }

    public Mission GetCurrentBuildMission()
    {
        return GetMissionWithType(MissionName.Build);
    }

    public Mission GetCurrentCollectMission()
    {
        return GetMissionWithType(MissionName.Collect);
    }

    public Mission GetCurrentScoreMission()
    {
        return GetMissionWithType(MissionName.Score);
    }

    public Mission GetCurrentMovesLimitMission()
    {
        return GetMissionWithType(MissionName.MovesLimit);
    }

    /// <summary>
    /// Whether the next move wins: every Success mission reached once movesDelta moves, the new
    /// pieces and the dropped bonuses are counted.
    /// </summary>
    public bool CheckIsWinOnNextMove(int movesDelta, List<PieceType> newPieces, List<BonusDef> bonuses)
    {
        var successMissions = m_missions.Values.Where(m => m.TargetAction == MissionTargetAction.Success).ToList();
        if (successMissions.Count == 0)
        {
            return false;
        }

        foreach (var mission in successMissions)
        {
            var delta = 0;
            if (IsKind(mission, MissionName.MovesLimit))
            {
                delta = -movesDelta;
            }
            else if (IsKind(mission, MissionName.Build) && newPieces != null)
            {
                var type = GetItem<PieceType>(mission);
                delta = newPieces.Count(p => p == type);
            }
            else if (IsKind(mission, MissionName.Collect) && bonuses != null)
            {
                var currency = GetItem<CurrencyType>(mission);
                delta = bonuses.Where(b => b.CurrencyType == currency).Sum(b => b.Amount);
            }

            if (!mission.IsCompletedOnNextMoveIfAdd(delta))
            {
                return false;
            }
        }

        return true;
    }

    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        if (e.PiecePlacedFromLevitation || e.OpenChest)
        {
            return;
        }

        var mission = GetCurrentMovesLimitMission();
        if (mission != null)
        {
            mission.CurrentValue = mission.CurrentValue - 1;
        }
    }

    private void OnMovesPurchasedEvent(MovesPurchasedEvent e)
    {
        var mission = GetCurrentMovesLimitMission();
        if (mission != null)
        {
            mission.CurrentValue = mission.CurrentValue + e.Amount;
        }
    }

    private void OnScoreEarnedEvent(ScoreEarnedEvent e)
    {
        var mission = GetCurrentScoreMission();
        if (mission != null)
        {
            mission.CurrentValue = mission.CurrentValue + e.amount;
        }
    }

    private void OnPieceBuildedEvent(PieceBuildedEvent e)
    {
        foreach (var mission in m_missions.Values.Where(m => IsKind(m, MissionName.Build)).ToList())
        {
            if (GetItem<PieceType>(mission) != e.PieceType)
            {
                continue;
            }

            var isAlreadyCompleted = mission.GetStatus() == MissionStatus.Success;
            mission.CurrentValue = mission.CurrentValue + 1;
            EventDispatcher.Instance.Raise(new AnimateMissionBuildPieceEvent
            {
                PieceBuildedEvent = e,
                IsAlreadyCompleted = isAlreadyCompleted
            });
        }
    }

    private void OnBonusesDroppedEvent(BonusesDroppedEvent e)
    {
        if (e.Bonuses == null)
        {
            return;
        }

        foreach (var mission in m_missions.Values.Where(m => IsKind(m, MissionName.Collect)).ToList())
        {
            var currency = GetItem<CurrencyType>(mission);
            var amount = e.Bonuses.Where(b => b.CurrencyType == currency).Sum(b => b.Amount);
            if (amount > 0)
            {
                mission.CurrentValue = mission.CurrentValue + amount;
            }
        }
    }

    /// <summary>
    /// A mission reached outside a move (the board building set its Build mission) is checked on
    /// the next frame, unless the move that reached it already ended the game. The board completes a
    /// win when its animations end, so a win with none playing reports them ended.
    /// </summary>
    private void OnMissionUpdatedEvent(MissionUpdatedEvent e)
    {
        if (m_isWinCheckPending || Status != MissionStatus.Success)
        {
            return;
        }

        m_isWinCheckPending = true;
        DOTween.Sequence().AppendInterval(0f).AppendCallback(() =>
        {
            m_isWinCheckPending = false;
            var gameBoard = GameManager.Instance.GameBoard;
            if (gameBoard != null && !GameManager.Instance.IsGameOver && Status == MissionStatus.Success
                && gameBoard.CheckAndProcessSituationOnField() && GameManager.Instance.GameBoardRenderer.CurrentlyPlaingAnimationsCount == 0)
            {
                EventDispatcher.Instance.Raise(new GameboardAnimationsCompletedEvent());
            }
        });
    }

    private static bool IsKind(Mission mission, MissionName kind)
    {
        var name = kind.ToString();
        return mission.Name == name || mission.Name.StartsWith(name + "_");
    }

    private static T GetItem<T>(Mission mission)
    {
        var parts = mission.Name.Split(new[] {'_'}, 2);
        T item;
        return parts.Length == 2 && EnumUtils.TryParse(parts[1], out item) ? item : default(T);
    }

    /// <summary>
    /// The Game scene's debug complete button (the bot's way through a level): every Success
    /// mission reaches its target and its widget shows it (as when a score or piece reaches the
    /// targets panel), and the win follows as for a mission reached outside a move.
    /// </summary>
    private void OnForceCompleteAllMissionsEvent(ForceCompleteAllMissionsEvent e)
    {
        foreach (var mission in m_missions.Values.Where(m => m.TargetAction == MissionTargetAction.Success).ToList())
        {
            mission.CurrentValue = mission.TargetValue;
            EventDispatcher.Instance.Raise(new HighlightLevelTargetEvent { MissionName = EnumUtils.ParseEnum<MissionName>(mission.Name.Split('_')[0]) });
        }
    }
}
