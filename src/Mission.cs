/*
 * Tracks one mission's counter against a target and evaluates completion. The counter is compared
 * with the target through the chosen operator, and the action decides whether meeting it means
 * success, failure or an untracked Unknown. Each write to CurrentValue raises a
 * MissionUpdatedEvent with an IsEnabled flag, so listeners follow the counter. Construction and
 * finalization are both reported to LeakWatcher.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Sellevo.Core;
using Logger = Sellevo.Core.Logger;

public class Mission {
    private readonly string m_name;
    /// <summary>
    /// Live counter kept as an anti-cheat ObscuredInt; the code below mixes it with plain ints
    /// through implicit conversion.
    /// </summary>
    private ObscuredInt m_currentValue;

    private int m_targetValue;
    private readonly MissionTargetAction m_targetAction;
    private readonly MissionTargetOperator m_targetOperator;

    public Mission(string name, int currentValue, int targetValue, MissionTargetOperator targetOperator, MissionTargetAction targetAction)
    {
        LeakWatcher.Instance.Ctor(this);
        this.m_name = name;
        this.m_currentValue = currentValue;
        this.m_targetValue = targetValue;
        this.m_targetAction = targetAction;
        this.m_targetOperator = targetOperator;

        // Starting values are stored apart from the live fields, which the setters change later.
        InitialCurrentValue = currentValue;
        InitialTargetValue = targetValue;
    }

    public ObscuredInt InitialCurrentValue { get; private set; }
    public int InitialTargetValue { get; private set; }

    ~Mission() {
        LeakWatcher.Instance.Dtor(this);
    }

    public int CurrentValue {
        get { return m_currentValue; }
        set {
            m_currentValue = value;
            // For None-action missions IsEnabled turns on once current minus target is within the
            // level's configured margin; for example, current 12, target 10 and margin 3 give 2 <=
            // 3, so true. Other missions turn it on at 9 or less. The getter already returns the
            // new value here.
            var isEnabled = TargetAction == MissionTargetAction.None
                ? m_currentValue - m_targetValue <= GameManager.Instance.GameBoard.Level.LevelConfig.CellsKillerDef.RemainingMovesWhenHighlight
                : CurrentValue <= 9;

            // Raised after the field is assigned, so listeners receive the new counter.
            EventDispatcher.Instance.Raise(new MissionUpdatedEvent {
                MissionName = m_name,
                CurrentValue = m_currentValue,
                IsEnabled = isEnabled,
            });
        }
    }

    public int TargetValue {
        get { return m_targetValue; }
        // Unlike CurrentValue, changing the target raises no event.
        set { m_targetValue = value; }
    }

    public string Name {
        get { return this.m_name; }
    }

    public MissionTargetAction TargetAction {
        get { return m_targetAction; }
    }

    public MissionTargetOperator TargetOperator { get { return m_targetOperator; } }

    /// <summary>
    /// Only a Success mission whose condition holds with value added returns true; Fail and None
    /// missions give false because only the Success branch sets the flag.
    /// </summary>
    public bool IsCompletedOnNextMoveIfAdd(int value) {
        bool _;
        GetStatus(value, out _);
        return _;
    }

    public MissionStatus GetStatus() {
        bool _;
        return GetStatus(0, out _);
    }

    /// <summary>
    /// The modifier is added to the counter for the comparison only and is not stored. Example:
    /// GreaterOrEqual with current 7, modifier 3 and target 10 counts as completed.
    /// </summary>
    public MissionStatus GetStatus(int modifier, out bool isSuccess) {
        isSuccess = false;
        var isCompleted = false;

        switch (this.m_targetOperator)
        {
            case MissionTargetOperator.GreaterOrEqual:
                isCompleted = m_currentValue + modifier >= m_targetValue;
                break;
            case MissionTargetOperator.LessOrEqual:
                isCompleted = m_currentValue + modifier <= m_targetValue;
                break;
            case MissionTargetOperator.Equal:
                isCompleted = m_currentValue + modifier == m_targetValue;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Fail missions fail once the condition holds, Success missions succeed, both stay
        // InProgress otherwise, and None missions report Unknown.
        if (isCompleted && this.m_targetAction == MissionTargetAction.Fail)
        {
            return MissionStatus.Failed;
        }

        if (isCompleted && this.m_targetAction == MissionTargetAction.Success)
        {
            isSuccess = true;
            return MissionStatus.Success;
        }

        if (!isCompleted && this.m_targetAction == MissionTargetAction.Fail)
        {
            return MissionStatus.InProgress;
        }

        if (!isCompleted && this.m_targetAction == MissionTargetAction.Success)
        {
            return MissionStatus.InProgress;
        }

        if (this.m_targetAction == MissionTargetAction.None)
        {
            return MissionStatus.Unknown;
        }

        throw new NotImplementedException();
    }
}
