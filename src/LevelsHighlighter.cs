/*
 * Shows award bubbles on the unfinished stages of a chosen set of levels. InitLevelsList fills the
 * set lazily in one of two inspector-configured modes. Currency mode asks LevelsController for
 * stages between m_levelFrom and m_levelTo that reward one or two currencies; custom icon mode
 * takes m_customLevels. The ignore list is removed from both lists. Highlight filters the stages,
 * passes them through LevelUtils.UpdateLevelsHighlight and raises a staggered
 * ToggleLevelAwardBubbleEvent for each returned stage; ClearHighlight raises the matching disable
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelsHighlighter : MonoBehaviour 
{ 
	[SerializeField] List<FsmState> m_affectedStates;
	[SerializeField] bool m_allowOnLoad;

	#region Currency mode props
	[Header("Currency mode")]
	[SerializeField] string m_levelFrom;
	[SerializeField] string m_levelTo;
	[SerializeField] CurrencyType m_currencyToHighlight;
	[SerializeField] CurrencyType m_currencyToHighlight2;
	#endregion
	
	#region Custom icon mode props
	[Header("Custom icon mode")]
	[SerializeField] string m_level;
	[SerializeField] LevelDef[] m_customLevels;
	[SerializeField] string m_iconPath;
	#endregion

	[Header("List of levels to skip")]
	[SerializeField] LevelDef[] m_ignoreList;
	
	private List<LevelDef> m_levels;
	public List<FsmState> AffectedStates { get { return m_affectedStates; } }
	public bool AllowOnLoad { get { return m_allowOnLoad; } }
	/// <summary>
	/// Builds the list on first access.
	/// </summary>
	public List<LevelDef> Levels { get { InitLevelsList(); return m_levels; } }

	private List<LevelDef> m_levels2; // required for correct bubbles setting for 2 currencies


	void InitLevelsList()
	{
		// The list is rebuilt only while it is null or empty, so a range with no matches is
		// queried again on every call.
		if (m_levels == null || m_levels.Count == 0)
		{
			// When a first currency is set it takes priority, and m_customLevels is not used.
			if (m_currencyToHighlight != CurrencyType.Unknown)
			{
				m_levels = LevelsController.Instance.GetLevelsWithReward(m_currencyToHighlight, m_levelFrom, m_levelTo);

				if (m_currencyToHighlight2 != CurrencyType.Unknown)
				{
					m_levels2 = LevelsController.Instance.GetLevelsWithReward(m_currencyToHighlight2, m_levelFrom, m_levelTo);

					// Stages that reward both currencies are kept only in m_levels2, so they show
					// the second currency's bubble.
					foreach (LevelDef level in m_levels2)
					{
						if (m_levels.Contains(level))
						{
							m_levels.Remove(level);
						}
					}
				}
				else
				{
					m_levels2 = new List<LevelDef>();
				}
			}
			else if (m_customLevels != null && m_customLevels.Length > 0)
			{
				m_levels = m_customLevels.ToList();
				m_levels2 = new List<LevelDef>();
			}
			else
			{
				// Reached when neither a currency nor custom levels are configured.
				throw new ArgumentException("Is not allowed to set both modes: currency & custom icon");
			}

			if (m_ignoreList != null && m_ignoreList.Length > 0)
			{
				// List.Remove drops one matching entry per ignored LevelDef from each list.
				foreach (LevelDef level in m_ignoreList)
				{
					if (m_levels != null)
					{
						m_levels.Remove(level);
					}

					if (m_levels2 != null)
					{
						m_levels2.Remove(level);
					}
				}
			}
		}
	}

	public void Highlight(bool animated, bool noScroll = false)
	{
		InitLevelsList();

		string levelId = LevelsController.Instance.GetLastUnlockedLevelId();
        int levelStage = LevelsController.Instance.GetStageToPlay(levelId);

		EventDispatcher.Instance.Raise(new BulbLevelButtonEvent
		{
			Level = levelId,
			Stage = levelStage,
			ScrollMapToLevel = false,
			CancelBulb = true
		});

		// Only stages that are not yet completed, in levels that are unlocked, get a bubble.
		var levelsToHighlight = m_levels.Where(_ => 
			!LevelsController.Instance.IsStageCompleted(_.Id, _.Stage) && 
			LevelsController.Instance.IsLevelUnlocked(_.Id)).ToList();

		var levels2ToHighlight = m_levels2.Where(_ => 
			!LevelsController.Instance.IsStageCompleted(_.Id, _.Stage) && 
			LevelsController.Instance.IsLevelUnlocked(_.Id)).ToList();

		// Copies the first list so that AddRange leaves levelsToHighlight untouched.
		var totalCount = levelsToHighlight.ToList();
		
		totalCount.AddRange(levels2ToHighlight);

		// The map scrolls only when animated is true and noScroll is false.
		var levelsToHighlightList = LevelUtils.UpdateLevelsHighlight(totalCount, false, animated && !noScroll, !animated);

		var delay = animated ? 0.1f : 0f;
		
		// Iterates backwards but schedules item i at delay*i, so with three animated items the
		// bubbles appear at 0, 0.1 and 0.2 seconds in list order.
		for (int i = levelsToHighlightList.Count - 1; i >= 0; i--)
		{
			var item = levelsToHighlightList[i];

			var ev = new ToggleLevelAwardBubbleEvent
			{
				Level 		= item.Id,
				Stage 		= item.Stage,
				IsEnabled 	= true,
			};

			switch (m_currencyToHighlight)
			{
				// Custom icon mode needs m_iconPath and throws ArgumentException without it.
				case CurrencyType.Unknown:
					if (!string.IsNullOrEmpty(m_iconPath))
					{
						ev.CustomIcon = m_iconPath;
					}
					else
					{
						throw new ArgumentException();
					}
					break;

				default:
				{
					// Contains relies on LevelDef equality to pick out the second-currency stages.
					var currency = levels2ToHighlight.Contains(item) ?
						m_currencyToHighlight2 :
						m_currencyToHighlight;

					ev.Award = new List<Price>
					{
						new Price
						{
							Amount = 1,
							Currency = currency,
						},
					};
				}
				break;
			}

			// ev is declared inside the loop, so each delayed callback raises its own event.
			DOTween.Sequence().AppendInterval(delay*i).AppendCallback(() => EventDispatcher.Instance.Raise(ev));
		}
	}

	public void ClearHighlight(bool animated)
	{
		InitLevelsList();

		// Unlike Highlight, this does not check whether the level is unlocked, so bubbles on
		// locked levels are cleared too.
		var levelsToHighlight = m_levels.Concat(m_levels2)
			.Where(_ => !LevelsController.Instance.IsStageCompleted(_.Id, _.Stage))
			.ToList();
		// Clears from both lists, so second-currency bubbles are toggled off here too.
		var levelsToHighlightList = LevelUtils.UpdateLevelsHighlight(levelsToHighlight, true, animated, !animated);
		
		foreach (var item in levelsToHighlightList)
		{
			EventDispatcher.Instance.Raise(new ToggleLevelAwardBubbleEvent
			{
				Level = item.Id, 
				Stage = item.Stage, 
				IsEnabled = false
			});
		}
	}

	#region Debug functions
	/// <summary>
	/// The cached m_levels is not reset, so a new range takes effect only once the list is empty
	/// and InitLevelsList rebuilds it.
	/// </summary>
	public void ChangeFromAndToLevels(string from, string to)
	{
		m_levelFrom = from;
		m_levelTo = to;
	}
	#endregion
}
