/*
 * Keeps every level and stage in memory and mirrors their progress into five space-separated
 * strings in m_config.Container. Load must run first: it builds m_levels from the main line and
 * the side-quest lines, seeds level "1" when nothing is saved, then parses the saved strings back
 * into LevelData and StageData flags, scores and attempts. InitRewardsDictionary must run after
 * Load and before any reward or type lookup. Mutating methods change StageData and then call
 * SaveLevel, which rewrites the strings for all levels. Levels are chained through Next from level
 * "1", and several range operations walk that chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;
using Random = UnityEngine.Random;

public class LevelsControllerEngine
{
	/// <summary>
	/// Side-quest level lists keyed by the fixed strings used in Load; the same levels are also
	/// stored in m_levels.
	/// </summary>
	private Dictionary<string, List<LevelData>>	m_sideQuests = new Dictionary<string, List<LevelData>>();
	public Dictionary<string, List<LevelData>>	SideQuests { get { return m_sideQuests; } }

	private LevelsControllerConfig				m_config;
	/// <summary>
	/// Stage type per level id and stage, read from each stage's config in InitRewardsDictionary;
	/// null before that call.
	/// </summary>
	private Dictionary<LevelDef, LevelType>		m_LevelTypes;
	/// <summary>
	/// Rewards per level id and stage, filled by InitRewardsDictionary alongside m_LevelTypes.
	/// </summary>
	private Dictionary<LevelDef, List<Price>>	m_levelsRewards;
	/// <summary>
	/// Every level, main line and side quests, keyed by Id; null until Load runs, which is what
	/// IsInitialize tests.
	/// </summary>
	private Dictionary<string, LevelData>		m_levels;


	#region ...Interface

	public bool IsInitialize()
	{
		return m_levels != null;
	}

	public LevelData GetLevelById(string id)
	{
		// A null id gives null. An unknown id also gives null and logs an error, except "0", which
		// returns null without logging. Throws NullReferenceException if Load has not run.
		if(id == null) return null;

		LevelData result = null;

		if( !m_levels.TryGetValue(id, out result ) && id != "0" )
		{
			Logger.LogErrorFormat("No level with key '{0}'", id);
		}

		return result;
	}



	public LevelData GetFirstLevel()
	{
		// The chain starts at the level with id "1"; the indexer throws KeyNotFoundException if
		// that level is absent.
		return m_levels["1"];
	}


	public LevelData GetLastLevel()
	{
		// Follows Next links from level "1" and returns the node whose Next is null; for a chain
		// 1→2→3 it returns 3.
		LevelData levelData = GetFirstLevel();
        for (; levelData != null; levelData = levelData.Next)
        {
            if (levelData.Next == null)
            {
                return levelData;
            }
        }

		return levelData;
	}



	public int GetLevelsCount()
	{
		return m_levels.Count;
	}

	public void LoadDebugLevel( string id )
	{
		// Registers a level built from the name "Level_<id>_1" under the Id that LevelData derives
		// from it; Dictionary.Add throws if that Id is already loaded.
		AddNewLevelData( id );
	}



	/// <summary>
	/// Init rewards dictionary
	/// </summary>
	public void InitRewardsDictionary()
	{
		// Both maps are recreated, so a second call rebuilds them from the stage files instead of
		// adding to them.
		m_levelsRewards = new Dictionary<LevelDef, List<Price>>();
		m_LevelTypes = new Dictionary<LevelDef, LevelType>();
		foreach (LevelData levelData in m_levels.Values)
		{
			for (int levelPhase = 1; levelPhase <= levelData.StagesCount; levelPhase++)
			{
				// The try wraps a single stage: a stage whose config fails to load is logged and
				// left out of both maps, while the other stages still load.
				try
				{
					LevelConfig bonusLevelConfig = LevelConfig.Load( LevelUtils.GetLevelFileName( levelData.Id, levelPhase), levelPhase);
					var levelDef = new LevelDef
					{
						Id	 = levelData.Id,
						Stage = levelPhase
					};
					m_levelsRewards.Add(levelDef, bonusLevelConfig.Rewards);
					m_LevelTypes.Add(levelDef, bonusLevelConfig.LevelType);
				}
				catch (Exception ex)
				{
					Logger.LogErrorFormat("InitRewardsDictionary: {0}-{1}: {2}", levelData.Id, levelPhase, ex.Message);
				}
			}
		}
	}




	public List<Price> GetRewardForLevel(string level, int stage)
	{
		// Looks up with a newly built LevelDef, so the lookup depends on LevelDef matching by Id
		// and Stage. A pair that InitRewardsDictionary did not store throws KeyNotFoundException.
		var levelDef = new LevelDef
		{
			Id	 = level,
			Stage = stage
		};

		return m_levelsRewards[levelDef];
	}




	public LevelType GetTypeForLevel(string level, int stage)
	{
		var levelDef = new LevelDef
		{
			Id	 = level,
			Stage = stage
		};

		// A stage without its own entry falls back to stage 1. For example, if ("5", 3) is
		// missing, the type of ("5", 1) is returned; this throws if that entry is missing too.
		LevelType levelType = m_LevelTypes.ContainsKey(levelDef) ? 
			m_LevelTypes[levelDef] : 
			m_LevelTypes[new LevelDef { Id = level, Stage = 1 }];

		return levelType;
	}




	/// <summary>
	/// Splits on spaces into "key:value" tokens, so "1:1 2:0" becomes {"1":"1", "2":"0"}, and an
	/// empty line yields an empty map. A token without exactly one colon throws, and a repeated key
	/// throws from Dictionary.Add; either one aborts Load.
	/// </summary>
	private Dictionary<string, string> ParseSavedLine(string line)
	{
		var result = new Dictionary<string, string>();
		var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (var word in words) 
		{
			var parts = word.Split(':');
			if (parts.Length != 2)
			{
				throw new Exception("Can't parse Levels save config line");
			}

			result.Add(parts[0], parts[1]);
		}

		return result;
	}




	public StageData GetStageData(string id, int stage)
	{
		StageData stageInfo = null;
		
		// The indexer throws KeyNotFoundException for an unknown id before the assert runs.
		LevelData levelData = m_levels[id];

		Logger.Assert(levelData != null, "LevelControllers::GetStage(id = {0}, stage = {1}, level = null)", id, stage);

		if (levelData != null)
		{
			// Matches by Stage number, not list position, so stages replaced by LockLevelsFrom are
			// still found; returns null when no stage matches.
			stageInfo = levelData.Stages.FirstOrDefault(x => x.Stage == stage);

			Logger.Assert(stageInfo != null, "LevelControllers::GetStage() - stageData = null");
		}

		return stageInfo;
	}



	public void Load(LevelsControllerConfig config)
	{
		m_config = config;
        // On reload both collections are emptied; m_sideQuests must be empty because the Add calls
        // below throw on an existing key.
        if (m_levels != null)
        {
            m_levels.Clear();
        	m_sideQuests.Clear();
        }
		m_levels = new Dictionary<string, LevelData>();
		// Every line is merged into the same m_levels by ref; each side-quest list is also kept in
		// m_sideQuests under its key.
		LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadMainLine() );
		List<LevelData> sideQuestArmyData = LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadSideQuestArmy() );
		m_sideQuests.Add("15", sideQuestArmyData);
		List<LevelData> sideQuestCastleData = LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadSideQuestWater() );
		m_sideQuests.Add("17", sideQuestCastleData);
		List<LevelData> sideQuestMillData = LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadSideQuestMill() );
		m_sideQuests.Add("22", sideQuestMillData);
		List<LevelData> sideQuestBakeryData = LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadSideQuestBakery() );
		m_sideQuests.Add("26", sideQuestBakeryData);
		List<LevelData> sideQuestBearData = LevelUtils.CreateLevelsData(ref m_levels, LevelUtils.LoadSideQuestBear() );
		m_sideQuests.Add("33", sideQuestBearData);

		string line = m_config.Container.GetValue( "Levels/World_1/Unlocked", string.Empty );
		
		// With AllowInit and no saved unlock line, level "1" and its stage 1 are unlocked and
		// saved, so the re-read below sees them.
		if (m_config.AllowInit && line == string.Empty)
		{
			GetStageData("1", 1).IsUnlocked = true;
			GetFirstLevel().IsUnlocked = true;
			SaveLevels();
		}


		// Read again because SaveLevels may have just written this key.
		line = m_config.Container.GetValue( "Levels/World_1/Unlocked", string.Empty);
		var unlockedStageLine = m_config.Container.GetValue( "Levels/World_1/StageUnlocked", string.Empty);
		var completedStageLine = m_config.Container.GetValue( "Levels/World_1/StageCompleted", string.Empty);
		var attemptsLine = m_config.Container.GetValue( "Levels/World_1/StageAttempts", string.Empty);
		var scoreLine = m_config.Container.GetValue( "Levels/World_1/StageScore", string.Empty);
		
		// Each map goes from level id to stored value; a malformed token throws here.
		var levelsUnlockStatus = ParseSavedLine(line);
		var levelsUnlockedStage = ParseSavedLine(unlockedStageLine);
		var levelsCompletedStage = ParseSavedLine(completedStageLine);
		var levelsAttempts = ParseSavedLine(attemptsLine);
		var levelsScoreRecord = ParseSavedLine(scoreLine);

		foreach (var pair in m_levels)
		{
			var levelData = pair.Value;
			
			string levelUnlockStatusString;
			if (!levelsUnlockStatus.TryGetValue(levelData.Id, out levelUnlockStatusString))
			{
				// A level missing from the saved line starts locked.
				levelUnlockStatusString = "0";
			}
			
			levelData.IsUnlocked = levelUnlockStatusString == "1";

			string levelScoreString;
			if (!levelsScoreRecord.TryGetValue(levelData.Id, out levelScoreString))
			{
				// Missing scores or attempts default to zeros, and stages past the end of the
				// split array also get 0 below. int.Parse accepts the trailing space in this
				// default.
				levelScoreString = "0-0-0 ";
			}

			string levelAttemptsString;
			if (!levelsAttempts.TryGetValue(levelData.Id, out levelAttemptsString))
			{
				levelAttemptsString = "0-0-0";
			}

			string[] splittedLevelScoreString = levelScoreString.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
			string[] splittedLevelAttemptsString = levelAttemptsString.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);

			int stagesCount = levelData.StagesCount;

			for (int stagNumber = 1; stagNumber <= stagesCount; stagNumber++)
			{
				string unlockedStageString;
				// The stored unlocked and completed values are a single highest stage number per
				// level, looked up by level id.
				if (!levelsUnlockedStage.TryGetValue(levelData.Id, out unlockedStageString))
				{
					unlockedStageString = "0";
				}

				string completedStageString;
				if (!levelsCompletedStage.TryGetValue(levelData.Id, out completedStageString))
				{
					completedStageString = "0";
				}

				// int.Parse throws FormatException on a non-numeric saved value.
				int unlockedStageNumber = int.Parse(unlockedStageString);
				int completedStageNumber = int.Parse(completedStageString);
				int levelScore = 0;
				int levelAttempts = 0;
				// True when index stagNumber-1 exists; for example, score "120-80" on a
				// three-stage level gives 120, 80 and then 0.
				if (splittedLevelScoreString.Length - 1 >= stagNumber - 1)
				{
					levelScore = int.Parse(splittedLevelScoreString[stagNumber - 1]);
				}
				
				if (splittedLevelAttemptsString.Length - 1 >= stagNumber - 1)
				{
					levelAttempts = int.Parse(splittedLevelAttemptsString[stagNumber - 1]);
				}

				StageData stageData = GetStageData(levelData.Id, stagNumber);

				// Stage n is unlocked or completed when n is at most the stored number; for
				// example, "4:2" unlocks stages 1 and 2 of level 4 and leaves stage 3 locked.
				stageData.IsUnlocked	= stagNumber <= unlockedStageNumber;
				stageData.IsCompleted	= stagNumber <= completedStageNumber;
				stageData.Attempts	= levelAttempts;
                stageData.ScoreRecord = levelScore;
			}
		}
	}



	private LevelData AddNewLevelData( string id )
	{
		// The level is keyed by the resulting LevelData.Id rather than by the raw id argument.
		var levelData = new LevelData(new LevelDefComparable("Level_" + id + "_1"));

		m_levels.Add(levelData.Id, levelData);
		return levelData;
	}




	private void SaveLevels()
	{
		// Writes the full snapshot; Load calls this after the first-run seeding.
		SaveLevel(string.Empty);
	}




	public void SaveLevel( string level )
	{
		// Rebuilds all five strings from every level in m_levels and overwrites all five container
		// keys, so any change is saved together with all the rest. For a three-stage level "7"
		// with stages 1–2 unlocked, stage 1 completed and scores 100, 0, 0, the entries are "7:1
		// ", "7:2 ", "7:1 " and "7:100-0-0 ".
		var levelUnlockStatus		= new StringBuilder();
		var unlockedStage		= new StringBuilder();
		var completedStage		= new StringBuilder();
		var levelScore		= new StringBuilder();
		var levelLostAttempts			= new StringBuilder();

		foreach (var item in m_levels.Values)
		{
			var i_levelData				= m_levels[item.Id];

			levelUnlockStatus.Append		(item.Id + ":" + (i_levelData.IsUnlocked ? "1" : "0") + " ");
			unlockedStage.Append			(item.Id + ":");
			completedStage.Append			(item.Id + ":");
			levelLostAttempts.Append		(item.Id + ":");
			levelScore.Append			(item.Id + ":");

			// Scans down from the last stage and writes the first unlocked stage number, or 0 when
			// none is unlocked. Flags are therefore saved as a prefix: stage 3 unlocked with stage
			// 2 locked is saved as 3 and reloads with stages 1–3 unlocked.
			for (int stepsNumber = i_levelData.StagesCount; stepsNumber >= 0; stepsNumber--)
			{
				if (stepsNumber == 0 || GetStageData(i_levelData.Id, stepsNumber).IsUnlocked)
				{
					unlockedStage.Append(stepsNumber + " ");

					break;
				}
			}

			// Uses the same downward scan for completion and writes the highest completed stage.
			for (int stepsNumber = i_levelData.StagesCount; stepsNumber >= 0; stepsNumber--)
			{
				if (stepsNumber == 0 || GetStageData(i_levelData.Id, stepsNumber).IsCompleted)
				{
					completedStage.Append(stepsNumber + " ");

					break;
				}
			}

			// Scores are written per stage, separated by dashes, with a space after the last
			// value; attempts below use the same format.
			for (int stepsNumber = 1; stepsNumber <= i_levelData.StagesCount; stepsNumber++)
			{
				levelScore.Append(GetStageData(i_levelData.Id, stepsNumber).ScoreRecord);
				levelScore.Append(stepsNumber != i_levelData.StagesCount ? "-" : " ");
			}

			for (int stepsNumber = 1; stepsNumber <= i_levelData.StagesCount; stepsNumber++)
			{
				levelLostAttempts.Append(GetStageData(i_levelData.Id, stepsNumber).Attempts);
				levelLostAttempts.Append(stepsNumber != i_levelData.StagesCount ? "-" : " ");
			}
		}

		m_config.Container.SetValue("Levels/World_1/Unlocked", levelUnlockStatus.ToString());
		m_config.Container.SetValue("Levels/World_1/StageUnlocked", unlockedStage.ToString());
		m_config.Container.SetValue("Levels/World_1/StageCompleted", completedStage.ToString());
		m_config.Container.SetValue("Levels/World_1/StageAttempts", levelLostAttempts.ToString());
		m_config.Container.SetValue("Levels/World_1/StageScore", levelScore.ToString());
	}




	public bool IsLevelUnlocked(string level)
	{
		// Throws KeyNotFoundException for an unknown id.
		return m_levels[level].IsUnlocked;
	}

	public int GetStageAttempts( string level, int stage )
	{
		return GetStageData( level, stage ).Attempts;
	}

    public int GetStageScore(string level, int stage)
    {
        return GetStageData(level, stage).ScoreRecord;
    }

    public void SetStageAttempts( string level, int stage, int attempts )
	{
		// Saves immediately, so each call rewrites every saved string.
		GetStageData(level, stage).Attempts = attempts;
		SaveLevel(level);
	}

	
	public bool IsStageExist(string level, int stage)
	{
		// Compares only against StagesCount; there is no lower bound.
		return stage <= m_levels[level].StagesCount;
	}


	public bool IsStageUnlocked(string level, int stage)
	{
		return GetStageData(level, stage).IsUnlocked;
	}



	public bool IsStageCompleted(string level, int stage)
	{
		bool result = false;
		// A stage past StagesCount logs a warning and returns false; the && keeps GetStageData
		// from being called for that stage.
		bool stageExist = IsStageExist(level, stage);
		
		if(!stageExist)
		{
			Logger.LogWarningFormat("Warning -> stage not exist -> LevelController::IsStageCompleted(level = {0}, stage = {1})", level, stage);
		}

		return stageExist && GetStageData(level, stage).IsCompleted;
	}



	public void ResetStageTo(string level, int stage)
	{
		// Only stages 1–3 are accepted. All completion flags are cleared, then stages 1..stage-1
		// are marked completed; for example, stage 3 leaves stages 1 and 2 completed. Unlock flags
		// are not touched.
		if(stage < 1 || stage > 3)
		{
			Logger.LogError("stage < 1 || stage > 3, LevelsController::ResetStageTo() - levelData = null, levelData = " + level + "stage = " + stage);
			return;
		}

		LevelData levelData = GetLevelById(level);

		Logger.Assert(levelData != null, "LevelsController::ResetStageTo() - levelData = null, levelData = " + level + ", stage = " + stage);
		
		if(levelData != null)
		{
			int stagesToMakeCompleted = stage - 1;
			
			foreach(StageData stageData in levelData.Stages)
			{
				stageData.IsCompleted = false;
			}
			
			for(int i=1; i<=stagesToMakeCompleted; i++)
			{
				StageData stageData = GetStageData(level, i);
				
				if(stageData != null)
				{
					stageData.IsCompleted = true;
				}
			}
			
			SaveLevel(level);
		}
	}



	public void SetStageCompleted(string level, int stage, int score)
	{
		// Unlocks the level, completes the stage and keeps the higher score (an equal or lower
		// score leaves the record), then saves. It then unlocks the next level in the chain, which
		// saves again only if that level was locked. Stage stage+1 of the same level is not
		// unlocked here.
		LevelData levelData = m_levels[level];

		levelData.IsUnlocked = true;
		StageData stageData = GetStageData(level, stage);
		stageData.IsCompleted = true;
		if (score > stageData.ScoreRecord)
		{
			stageData.ScoreRecord = score;
		}
		SaveLevel(level);

		if( levelData.Next != null)
		{
			UnlockLevel(levelData.Next.Id);
		}	
	}



	public void DebugSetStageNotCompleted(string level, int stage)
	{
		// Clears one stage's completion and marks the level unlocked; all other stages keep their
		// flags.
		LevelData levelData = m_levels[level];
		
		levelData.IsUnlocked = true;
		
		GetStageData(level, stage).IsCompleted = false;
		
		SaveLevel(level);
	}



	public void UnlockLevel(string level)
	{
		// Returns early when the level is already unlocked, so stage 1 is left unchanged in that
		// case. Otherwise it unlocks the level and its stage 1 and saves.
		LevelData levelData = m_levels[level];

		if (levelData.IsUnlocked)
        {
            return;
        }
        
        levelData.IsUnlocked = true;
        GetStageData(level, 1).IsUnlocked = true;

        SaveLevel(level);
	}


	public void UnlockLevel(string level, int stage)
	{
		
		// Marks every main-line level before the target unlocked with stage 1 completed, and
		// stages 1..stage of the target unlocked; for the last level, the walk runs to the end.
		for(LevelData data = GetFirstLevel(), myLevel = GetLevelById(level); 
            data != null && (myLevel.Next == null || data.Id != myLevel.Next.Id); data = data.Next)
        {
            LevelData cur = data;
            cur.IsUnlocked = true;
            // Earlier levels get only their stage 1 flags set; their later stages keep their
            // flags.
            if (cur.Id != myLevel.Id)
            {
                GetStageData(cur.Id, 1).IsUnlocked = true;
                GetStageData(cur.Id, 1).IsCompleted = true;
            }
            else
            {
                for (int i = 1; i <= stage; i++)
                {
                    GetStageData(cur.Id, i).IsUnlocked = true;
                }
            }
        }
        SaveLevel(level);
	}


	public void LockStage(string level, int stage)
	{
		// Acts only on an unlocked level: stages stage..StagesCount lose both flags, then the
		// given stage is unlocked again so it stays playable. For example, stage 2 of three leaves
		// stage 2 unlocked but not completed and stage 3 locked. Saves in both cases.
		LevelData levelData = m_levels[level];

		if (levelData.IsUnlocked)
		{
			for (int i = stage; i <= levelData.StagesCount; i++)
			{
				GetStageData(levelData.Id, i).IsCompleted = false;
				GetStageData(levelData.Id, i).IsUnlocked = false;
			}

			GetStageData(levelData.Id, stage).IsUnlocked = true;
		}
		
		SaveLevel(level);
	}

	
	public void LockLevel(string level)
	{
		// Runs LockStage from the last stage down to 1, each call saving. Because LockStage
		// re-unlocks its own stage, stage 1 ends flagged unlocked while the level itself is
		// locked. A level that is already locked only gets saved again.
		LevelData levelData = m_levels[level];
		
		for(int i = levelData.StagesCount; i >= 1; i--)
		{
			LockStage(level, i);
		}

		levelData.IsUnlocked = false;

		SaveLevel(level);
	}

	
	public void LockLevelsFrom(string level, int stage)
	{
		// Walks Next from the given level to the end of the chain. Every later level is locked,
		// while the starting level keeps its flag. In each visited level, the stages from stage to
		// StagesCount are replaced by fresh StageData objects that carry only their stage number.
		// Saves after each level.
		var levelData = m_levels[level];
		
		while( levelData != null )
		{
			if (levelData.Id != level)
			{
				levelData.IsUnlocked = false;
			}
			for (int i=levelData.StagesCount; i >= stage; i--)
			{
				levelData.Stages.Remove( GetStageData(levelData.Id, i) );
				// Replacements are appended, so the list order changes; GetStageData finds stages
				// by number, not position.
				levelData.Stages.Add( new StageData { Stage = i });
			}
			
			SaveLevel(level);
			levelData = levelData.Next;
		}
	}

	public LevelData GetLastUnlockedLevel()
	{
		// Walks from level "1" and returns the node before the first locked one, or the last node
		// when all are unlocked. For example, with 1 and 2 unlocked and 3 locked it returns 2. If
		// level "1" itself is locked, the result is its Prev.
		LevelData result = m_levels["1"];

		LevelData data;
	
		for( data = result; data != null; data = data.Next)
		{
			if( !data.IsUnlocked)
			{
				result = data.Prev;
                break;
			}

			result = data;
		}

		return result;
	}

	public string GetLastUnlockedLevelId()
	{
		LevelData levelData = GetLastUnlockedLevel();
		// The result is dereferenced, so a null from GetLastUnlockedLevel throws
		// NullReferenceException.
		return levelData.Id;
	}

	public int GetLastCompletedStageForLevel(string level)
	{
		if (string.IsNullOrEmpty(level))
		{
            throw new Exception("Null is not allowed!");
		}

		LevelData data = m_levels[level];

		// Returns the highest completed stage, or 0 when none is completed; lower stages need not
		// be completed.
		for(int i=data.StagesCount; i > 0; i--)
		{
			if(GetStageData(data.Id, i).IsCompleted)
            {
                return i;
            }
		}

		return 0;
	}

    public int GetStageToPlay(string level)
    {
		int stage;
        LevelData levelData = GetLevelById(level);
        int lastCompletedStage = GetLastCompletedStageForLevel(level);
        if (lastCompletedStage == 0)
        {
            stage = 1;
        }
        else
        {
            stage = lastCompletedStage + 1;
        }
        // The stage after the highest completed one, clamped to StagesCount. For three stages,
        // none completed gives 1, 2 completed gives 3, and 3 completed gives 3.
        if (stage > levelData.StagesCount)
        {
            stage = levelData.StagesCount;
        }
        return stage;
    }

	public List<LevelDef> GetLevelsWithReward(CurrencyType currency, string levelFromId, string levelToId)
	{
		var validityCertainLevels = new List<LevelDef>();
		
		LevelData levelFrom	= GetLevelById(levelFromId);
		LevelData levelTo	= GetLevelById(levelToId);
		
		// Walks Next from levelFrom to levelTo inclusive, or to the end of the chain when levelTo
		// is last or never reached. A stage is added once per reward in the currency, so a stage
		// with two such prices appears twice. Needs InitRewardsDictionary; a stage missing from
		// the rewards map throws KeyNotFoundException.
		for (var levelData = levelFrom; 
			levelData != null && (levelTo.Next == null || levelData.Id != levelTo.Next.Id); 
			levelData = levelData.Next)
		{
			for (int i = levelData.StagesCount, j = 1; j <= i; j++)
			{
				var levelDef = new LevelDef
				{
					Id	 = levelData.Id,
					Stage = j
				};
				List<Price> priceReward = m_levelsRewards[levelDef];

				foreach (Price price in priceReward)
				{
					if (price.Currency == currency)
					{
						validityCertainLevels.Add(levelDef);
					}
				}
			}
		}
		
		return validityCertainLevels;
	}
	

	private void Destroy()
	{
	}

	#endregion

	void CompleteSideQuestDebug( string levelId )
	{
		// From the given level to the end of its chain, completes stage 1 with score 1024. Each
		// SetStageCompleted call also unlocks the following level and saves.
		for( LevelData mainLevel = GetLevelById( levelId );
		    mainLevel != null;
		    mainLevel = mainLevel.Next )
		{
			SetStageCompleted( mainLevel.Id, 1, 1024);
		}
	}

	public void UpdateFsmToCorrespondCurrentLevel()
	{
		// The last unlocked id is read once. Each block then runs on its own when that id is after
		// the block's id according to LevelUtils.CompareLevelsPositions. The blocks are not
		// chained with else, so a late id applies every earlier block, and unlocks made inside the
		// blocks do not change which blocks run.
		string levelID = GetLastUnlockedLevelId();
		
		if (LevelUtils.CompareLevelsPositions(levelID, "2", LevelComparsionResult.After))
		{
			Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted1", true);
			Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted2", true);
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "6", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateBlackSmith.HasAnvil);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "10", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateBlackSmith.HammerCreated);
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateBridge.Rebuilded);
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "13", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateJohn2.Rebuilded);
			m_config.Container.SetValue("Map/IsHelipadUnlocked", true);
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "14", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateWell.Disabled);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "15", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateArmy.Disabled);
			CompleteSideQuestDebug( "15-1" );
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "16", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateCannon.Disabled);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "17", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateCastle.Disabled);
			CompleteSideQuestDebug( "17-1" );
		}
        
        if (LevelUtils.CompareLevelsPositions(levelID, "18", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateCrest.Disabled);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "20", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStatePort.WaitForRobin);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "22", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateWindmill.Rebuilded);
			LevelsController.Instance.UnlockLevel("22-1");
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "19", LevelComparsionResult.After))
			Config.UserManager.Instance.SetValue("TutorialBoberLevelOneResourceEnough", true);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "26", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateBakery2.Disabled);

			LevelsController.Instance.UnlockLevel("26-1");
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "29", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateOrphans.Rebuilded);
			CompleteSideQuestDebug( "22-1" );
			CompleteSideQuestDebug( "26-1" );
		}
		
		
		if (LevelUtils.CompareLevelsPositions(levelID, "33", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateApiary.Rebuilded);
			LevelsController.Instance.UnlockLevel("33-1");
		}
		
		
		if (LevelUtils.CompareLevelsPositions(levelID, "36", LevelComparsionResult.After))
			FsmController.Instance.SetStateForNotLoadedObject(FsmStateBear.Rebuilded);
		
		if (LevelUtils.CompareLevelsPositions(levelID, "38", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStatePlagueHoney.Rebuilded);
			FsmController.Instance.SetStateForNotLoadedObject(FsmStatePlagueBoiler.Disabled);
		}
		
		if (LevelUtils.CompareLevelsPositions(levelID, "40", LevelComparsionResult.After))
		{
			FsmController.Instance.SetStateForNotLoadedObject(FsmStatePort.Disabled);
			CompleteSideQuestDebug( "33-1" );
		}

	}
}
