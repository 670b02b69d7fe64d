using System;
using System.Collections.Generic;
using Sellevo.Core;
using System.Text;
using Object=UnityEngine.Object;
using System.Linq;
using Assets.BFGManager.BFGEnums;

public class AnalyticsController {
	#region Fields

	private Dictionary<AnalyticsPlayerSet, string> m_playerSet;
	private Dictionary<AnalyticsEconomySet, string> m_economySet;
	private Dictionary<AnalyticsProgressionSet, string> m_progressionSet;
	private Dictionary<AnalyticsSocialSet, string> m_socialSet;

	private bool m_isSetsInitialized;
	private bool m_isEnabled;

	private Dictionary<string, string> m_customParamsForSetsForNextEvent;

	#endregion
	//==================================================================================================================
	#region Properties

	#endregion
	//==================================================================================================================
	#region Singleton creation and destruction

	private AnalyticsController() {
        LeakWatcher.Instance.Ctor(this);
	}

	#endregion
	//==================================================================================================================
	#region Singleton instance

	private static AnalyticsController s_instance; 

	public static AnalyticsController Instance {
		get {
			return s_instance ?? (s_instance = new AnalyticsController());
		}
	}

	#endregion
	//==================================================================================================================
	#region Properties

	public bool IsEnabled {
		get { return m_isEnabled; }
		set { m_isEnabled = value; }
	}

	#endregion
	//==================================================================================================================
	#region Finalizer

	~AnalyticsController() {
        LeakWatcher.Instance.Dtor(this);
	}

	#endregion
	//==================================================================================================================
	#region Methods

    public void SetCustomParamsForSetsForNextEvent(Dictionary<string, string> prms) {
        m_customParamsForSetsForNextEvent = prms;
    }
    
	public void Event(AnalyticsDetails1 details1, AnalyticsDetails2 details2, AnalyticsDetails3 details3, string name, AnalyticsSets sets = AnalyticsSets.None, Int64 level = 1, Int64 value = 0) {
		Event(details1, details2.ToString(), details3.ToString(), name, sets, level, value);
	}

	public void Event(AnalyticsDetails1 details1, AnalyticsDetails2 details2, string details3, string name, AnalyticsSets sets = AnalyticsSets.None, Int64 level = 1, Int64 value = 0) {
		Event(details1, details2.ToString(), details3, name, sets, level, value);
	} 
   
	public void Event(AnalyticsDetails1 details1, string details2, string details3, string name, AnalyticsSets sets = AnalyticsSets.None, Int64 level = 1, Int64 value = 0) {
		try {
			string st1 = details1.ToString().ToLower();
			string st2 = details2 == AnalyticsDetails2.None.ToString() ? null : details2.ToLower();
			string st3 = details3 == AnalyticsDetails3.None.ToString() ? null : details3.ToLower();

			if (!m_isEnabled) { 
				Logger.LogWarningFormat("WARNING! AnalyticsController Event call when m_isEnabled == false for: {0} | {1} | {2}", st1, st2, st3);
				return;
			}

			if (!m_isSetsInitialized) {
				InitializeSets();
			}

#if UNITY_iOS
			bool status = FlurryPluginWarp.isSessionValid();
#else
			bool status = true;
#endif
			if (status == true){
				Event(st1, st2, st3, name, level, value, sets);
			}
		}
		catch(Exception e)
		{				
			Logger.LogError("Analytics: " + e);
		}
    }

	#endregion
	//==================================================================================================================
	#region Private methods

	//-----------------------------------------------------------------------
	private void InitializeSet<T>(out Dictionary<T, string> set) {
		set = Enum.GetValues(typeof(T)).Cast<T>().ToDictionary(id => id, _ => string.Empty);
	}

	//-----------------------------------------------------------------------
	private void InitializeSets() {
		m_isSetsInitialized = true;

		InitializeSet(out m_economySet);
		InitializeSet(out m_playerSet);
		InitializeSet(out m_progressionSet);
		InitializeSet(out m_socialSet);
	}

	//-----------------------------------------------------------------------
	private void PrintSet<T>(Dictionary<T, string> set, string setName) {
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("AnalyticsController: - " + setName + " - \n");

		foreach(var pair in set) {
			stringBuilder.AppendFormat("AnalyticsController: {0}: {1}\n", pair.Key, pair.Value);
		}
		
		Sellevo.Core.Logger.Log(stringBuilder);
	}

	//-----------------------------------------------------------------------
	private void UpdateSets(AnalyticsSets sets) {
		if (sets.Has(AnalyticsSets.Player)) {
			UpdatePlayerSet();
		}

		if (sets.Has(AnalyticsSets.Economy)) {
			UpdateEconomySet();
		}

		if (sets.Has(AnalyticsSets.Progression)) {
			UpdateProgressionSet();
		}

		if (sets.Has(AnalyticsSets.Social)) {
			UpdateSocialSet();
		}
	}

	//-----------------------------------------------------------------------
	private void PrintSets(AnalyticsSets sets) {
		if (sets.Has(AnalyticsSets.Player)) {
			PrintSet(m_playerSet, "Player Set");
		}

		if (sets.Has(AnalyticsSets.Economy)) {
			PrintSet(m_economySet, "Economy Set");
		}

		if (sets.Has(AnalyticsSets.Progression)) {
			PrintSet(m_progressionSet, "Progression Set");
		}

		if (sets.Has(AnalyticsSets.Social)) {
			PrintSet(m_socialSet, "Social Set");
		}

		if(m_customParamsForSetsForNextEvent != null) {
			PrintSet(m_customParamsForSetsForNextEvent, "Custom params");
		}
	}

	//-----------------------------------------------------------------------
	private string GetMaxLevel() {
        string maxLevel = LevelUtils.GetIgnoreLevelNameForAnalytics(LevelsController.Instance.GetLastUnlockedLevel().Id);

        LevelData levelData = LevelsController.Instance.GetLastUnlockedLevel();
       
        if (LevelUtils.CompareLevelsPositions(levelData.Id, "16", LevelComparsionResult.AfterOrSame) || LevelUtils.CompareLevelsPositions(levelData.Id, "18", LevelComparsionResult.BeforeOrSame)) {

            switch (levelData.Id) {
                case "16":
                    if (LevelsController.Instance.IsStageCompleted("15-2", 1)) {
                        return "1-16";
                    } else if (LevelsController.Instance.IsStageCompleted("15-1", 1)) {
                        return "1-15.2";
                    } else if (LevelsController.Instance.IsStageCompleted("15", 1)) {
                        return "1-15.1";
                    }
                    break;
                case "18":
                     if (LevelsController.Instance.IsStageCompleted("17-3", 1)) {
                        return "1-18";
                    } else if (LevelsController.Instance.IsStageCompleted("17-2", 1)) {
                        return "1-17.3";
                    } else if (LevelsController.Instance.IsStageCompleted("17-1", 1)) {
                        return "1-17.2";
                    } else if (LevelsController.Instance.IsStageCompleted("17", 1)) {
                        return "1-17.1";
                    }
                    break;
            }
        }

		return maxLevel;
	}

	//-----------------------------------------------------------------------
	private void UpdatePlayerSet() {
        if(GameManager.Instance.CurrentLevel != null) {
            m_playerSet[AnalyticsPlayerSet.userlvl] = LevelUtils.GetLevelNameForAnalytics(GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);
        }
		
        m_playerSet[AnalyticsPlayerSet.maxlevel] = GetMaxLevel();
		m_playerSet[AnalyticsPlayerSet.timeplayed] = PlayingTime.Instance.Get().ToString();
		m_playerSet[AnalyticsPlayerSet.ispaying] = ApplicationController.Instance.PurchaseService.IsPaying ? 1.ToString() : 0.ToString();
		m_playerSet[AnalyticsPlayerSet.isfb] = string.IsNullOrEmpty(Social.SocialController.Instance.FacebookId) ? 0.ToString() : 1.ToString();
		m_playerSet[AnalyticsPlayerSet.abgroup] = Config.UserManager.Instance.GetValue<int>("UserGroup", 0).ToString();
        m_playerSet[AnalyticsPlayerSet.ischeat] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>("IsCheating", 0).ToString();
	}

	//-----------------------------------------------------------------------
	private void UpdateEconomySet() {
		m_economySet[AnalyticsEconomySet.premiumbal] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
		m_economySet[AnalyticsEconomySet.johnbal] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(CurrencyType.PgotJohn.ToString(), 0).ToString();
		m_economySet[AnalyticsEconomySet.crbal] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(CurrencyType.PgotCrystal.ToString(), 0).ToString();
		m_economySet[AnalyticsEconomySet.ltbal] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(CurrencyType.PgotSaw.ToString(), 0).ToString();
		m_economySet[AnalyticsEconomySet.stonebal] = Config.UserManager.Instance.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(CurrencyType.SpecialStone.ToString(), 0).ToString();
		m_economySet[AnalyticsEconomySet.lifebal] = LifeController.Instance.CurrentLivesCount.ToString();
	}

	//-----------------------------------------------------------------------
	private void UpdateProgressionSet() {

		Mission buildMission = GameManager.Instance.MissionController.GetCurrentBuildMission();
		Mission collectMission = GameManager.Instance.MissionController.GetCurrentCollectMission();
		Mission scoreMission = GameManager.Instance.MissionController.GetCurrentScoreMission();
		Mission movesMission = GameManager.Instance.MissionController.GetMissionWithType(MissionName.MovesLimit);

		m_progressionSet[AnalyticsProgressionSet.boost] = Convert.ToInt32(GameManager.Instance.IsUsedAnyBoosters).ToString();
		m_progressionSet[AnalyticsProgressionSet.restart] = (GameManager.Instance.IsRestartLevel ? 1 : 0).ToString();
		m_progressionSet[AnalyticsProgressionSet.abandon] = (GameManager.Instance.IsAbandonLevel ? 1 : 0).ToString();
		m_progressionSet[AnalyticsProgressionSet.extra_moves] = (GameManager.Instance.ExtraMovesPurchased ? 1 : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.req_build] = buildMission != null ? string.Format("{0},{1}", buildMission.CurrentValue, buildMission.TargetValue) : "0,0";
        m_progressionSet[AnalyticsProgressionSet.req_collect] = collectMission != null ? string.Format("{0},{1}", collectMission.CurrentValue, collectMission.TargetValue) : "0,0";
        m_progressionSet[AnalyticsProgressionSet.req_score] = scoreMission != null ? string.Format("{0},{1}", scoreMission.CurrentValue, scoreMission.TargetValue) : "0,0";
		m_progressionSet[AnalyticsProgressionSet.req_moves] = string.Format("{0},{1}", movesMission.CurrentValue, movesMission.InitialCurrentValue);
        m_progressionSet[AnalyticsProgressionSet.req_free_cells] = (GameManager.Instance.GameBoard.LastFieldSituation.Has(FieldSituation.FreeCellsWithoutFog) ? 1 : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.storage_usage] = (GameManager.Instance.GameBoard != null && GameManager.Instance.GameBoard.Storage != null ? GameManager.Instance.GameBoard.Storage.UsagesCount : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.cr_inv] = (GameManager.Instance.GameBoard.GetInventoryItem(CurrencyType.PgotCrystal).AvailableCount > 0 ? 1 : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.lt_inv] = (GameManager.Instance.GameBoard.GetInventoryItem(CurrencyType.PgotSaw).AvailableCount > 0 ? 1 : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.john_inv] = (GameManager.Instance.GameBoard.GetInventoryItem(CurrencyType.PgotJohn).AvailableCount > 0 ? 1 : 0).ToString();
        m_progressionSet[AnalyticsProgressionSet.lvl_type] = GameManager.Instance.GameBoard.Level.LevelConfig.LevelType.ToString().ToLower();

		bool isSheriff = GameManager.Instance.GameBoard.Level.LevelConfig.LevelType == LevelType.Sheriff;
		m_progressionSet[AnalyticsProgressionSet.sheriff_attacks] = isSheriff ? GameManager.Instance.GameBoard.CellsKiller.AttacksCount.ToString() : string.Empty;
	}

	//-----------------------------------------------------------------------
	private void UpdateSocialSet() {
		m_socialSet[AnalyticsSocialSet.login_channel] = Social.SocialController.Instance.GetLoginChanel().ToString().ToLower();
	}

	//-----------------------------------------------------------------------
	private void Event(string st1, string st2, string st3, string n, Int64 l, Int64 v, AnalyticsSets sets) {

#if DEV_BUILD && !ANALYTICS_DEBUG
		Logger.LogErrorFormat("EVENT {0}/{1}/{2}/{3} | L: {4} | V: {5}", st1, st2, st3, n, l, v);
#endif

		UpdateSets(sets);

#if ANALYTICS_DEBUG
		PrintSets(sets);
#endif
		var ps = SerializeSets(sets);
		m_customParamsForSetsForNextEvent = null;
		
		bfgGameReporting.logCustomEvent(n, v, l, st1, st2, st3, ps);
	}

	//-----------------------------------------------------------------------
	private void AddSetToDictionary<T>(ref Dictionary<string, string> dictToInsert, Dictionary<T, string> dictWithData) {
		foreach (var value in dictWithData) {
			if(!string.IsNullOrEmpty(value.Value))
				dictToInsert.Add(value.Key.ToString(), value.Value);
		}
	}

	//-----------------------------------------------------------------------
	private Dictionary<string, string> SerializeSets(AnalyticsSets sets) {
		Dictionary<string, string> resulDictionary = new Dictionary<string, string>();

		if (sets.Has(AnalyticsSets.Player)) {
			AddSetToDictionary<AnalyticsPlayerSet>(ref resulDictionary, m_playerSet);
		}

		if (sets.Has(AnalyticsSets.Economy)) {
			AddSetToDictionary<AnalyticsEconomySet>(ref resulDictionary, m_economySet);
		}

		if (sets.Has(AnalyticsSets.Progression)) {
			AddSetToDictionary<AnalyticsProgressionSet>(ref resulDictionary, m_progressionSet);
		}

		if (sets.Has(AnalyticsSets.Social)) {
			AddSetToDictionary<AnalyticsSocialSet>(ref resulDictionary, m_socialSet);
		}

		if(m_customParamsForSetsForNextEvent != null) {
			foreach(string key in m_customParamsForSetsForNextEvent.Keys) {
				if(resulDictionary.ContainsKey(key)) {
					resulDictionary.Remove(key);
				}
			}
			AddSetToDictionary(ref resulDictionary, m_customParamsForSetsForNextEvent);
		}

		return resulDictionary;
	}

	#endregion
}
