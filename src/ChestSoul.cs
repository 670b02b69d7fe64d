using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Sellevo.Core;

/// <summary>
/// A chest on the board: it gains a level for each neighbouring match step and opens at MaxLevel,
/// giving its resources and sending RewardItem to the respawn slot.
/// Level file keys: MaxLevel, CurrentLevel, RewardItem (piece abbreviation or name), reward
/// (currency name -> amount).
/// </summary>
[Serializable]
public class ChestSoul : PieceSoul
{
    private int m_maxLevel = 3;
    private int m_currentLevel;
    private PieceType m_rewardItem = PieceType.None;
    private List<Price> m_rewardResources = new List<Price>();

    public int CurrentLevel
    {
        get { return m_currentLevel; }
    }

    public int MaxLevel
    {
        get { return m_maxLevel; }
    }

    public PieceType RewardItem
    {
        get { return m_rewardItem; }
    }

    public IEnumerable<Price> RewardResources
    {
        get { return m_rewardResources; }
    }

    public override void Init(Config.Container data)
    {
        m_maxLevel = data.GetValue("MaxLevel", 3);
        m_currentLevel = data.GetValue("CurrentLevel", 0);
        if (data.IsValueExists("RewardItem"))
        {
            var name = PieceTypeUtils.RestorePieceNameFromAbbreviation(data.GetValue<string>("RewardItem"));
            m_rewardItem = EnumUtils.ParseEnum<PieceType>(name);
        }

        m_rewardResources = new List<Price>();
        if (data.IsValueExists("reward"))
        {
            foreach (var pair in data.GetValue<Config.Container>("reward").ValuesAsDictionary<int>())
            {
                m_rewardResources.Add(new Price
                {
                    Currency = EnumUtils.ParseEnum<CurrencyType>(pair.Key),
                    Amount = (ObscuredInt) pair.Value
                });
            }
        }
    }

    public bool IsOpened()
    {
        return m_currentLevel >= m_maxLevel;
    }

    /// <summary>
    /// Adds count levels up to MaxLevel; true when the level changed (so the chest animates).
    /// </summary>
    public bool IncLevel(int count)
    {
        if (count <= 0 || IsOpened())
        {
            return false;
        }

        m_currentLevel = Math.Min(m_maxLevel, m_currentLevel + count);
        return true;
    }
}
