using System;
using UnityEngine;

/// <summary>
/// Holds when the player has got to a level: with LevelStage.Any once the level is unlocked,
/// otherwise once that stage of the level is completed.
/// </summary>
[Serializable]
public class FsmTransitionConditionLevel : IFsmTransitionCondition
{
    [SerializeField] private string m_level;
    [SerializeField] private LevelStage m_stage;

    public FsmTransitionConditionLevel()
    {
    }

    public FsmTransitionConditionLevel(string level, LevelStage stage)
    {
        m_level = level;
        m_stage = stage;
    }

    public string Level
    {
        get { return m_level; }
    }

    public LevelStage Stage
    {
        get { return m_stage; }
    }

    public bool Check()
    {
        LevelsControllerEngine levels = LevelsController.Instance;
        if (string.IsNullOrEmpty(m_level) || !levels.IsInitialize() || levels.GetLevelById(m_level) == null)
        {
            return false;
        }

        if (m_stage == LevelStage.Any)
        {
            return levels.IsLevelUnlocked(m_level);
        }

        return levels.IsStageCompleted(m_level, (int)m_stage);
    }

    public string GetDescription()
    {
        return m_stage == LevelStage.Any
            ? string.Format("level {0} unlocked", m_level)
            : string.Format("level {0} stage {1} completed", m_level, (int)m_stage);
    }
}
