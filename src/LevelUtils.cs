/*
 * Static helpers for the level map. They test the order of two levels by walking a level's Prev
 * chain, and convert between (level, stage) pairs and "Level_{level}_{stage}" file names. They
 * also build linked LevelData chains from ordered name lists, raise highlight events for
 * incomplete stages, and format level names for analytics and for the user. The Load* methods
 * return hard-coded name lists parsed into LevelDefComparable, and CreateLevelsData turns such a
 * grouped list into LevelData nodes with Stages, Prev/Next links and dictionary entries. Lookups
 * by id go through LevelsController.Instance.
 */
using System;
using Config;
using Sellevo.Core;
using System.Collections.Generic;
using Sellevo.Std;

public static class LevelUtils
{

    /// <summary>
    /// Equals the highest level id listed in LoadMainLine.
    /// </summary>
    public const int MAX_LEVEL = 46;
    public const int MAX_LOCATION = 2;
    #region Level comparsion helpers
    static Dictionary<string, int> map;
    
    /// <summary>
    /// Сравнить положение уровней возвращает всевозможные результаты совпавшие по логике сравнения
    /// </summary>
    /// <param name="current"> Уровень с которым сравнивают</param>
    /// <param name="other">Уровень сравнения</param>
    public static LevelComparsionResult ComparePositionWith(this LevelData current, LevelData other)
    {
        if (current == null || other == null)
            Logger.LogError("LevelComparsionResult: null passed as argument");

        LevelData currentLevel = current;

        LevelComparsionResult result = LevelComparsionResult.Default;
		// Identical ids set Same plus both inclusive flags and return early, so the chain walk
		// below never sees the equal case.
		if (current.Id == other.Id) {
			result = result.Add (LevelComparsionResult.Same);

			result = result.Add (LevelComparsionResult.AfterOrSame);
			result = result.Add (LevelComparsionResult.BeforeOrSame);
			return result;
		}
        // Walks backwards from current through Prev; meeting other means other precedes current,
        // so current is After it. Example: chain 0→1→2 with current 2 and other 0 visits 2, 1, 0
        // and stops at 0.
        while (currentLevel != null)
        {
            if (currentLevel.Id == other.Id)
            {
                result = result.Add(LevelComparsionResult.After);
                
                result = result.Add(LevelComparsionResult.AfterOrSame);
                break;
            }
            currentLevel = currentLevel.Prev;
        }
        // When other is not among current's predecessors, current is reported Before, which
        // includes a level on another chain that the backward walk cannot reach.
        if (!result.Has(LevelComparsionResult.After))
        {
            result = result.Add(LevelComparsionResult.Before);
                  

            result = result.Add(LevelComparsionResult.BeforeOrSame);
        }

        return result;
    }

    /// <summary>
    /// Сравнить положения уровней по Id-шникам
    /// </summary>
    /// <param name="id1">Id1</param>
    /// <param name="id2">Id2</param>
    /// <returns>return Collection of all matches</returns>
    public static LevelComparsionResult CompareLevelsPositions(string id1, string id2)
	{
		// Both ids are resolved with LevelsController.Instance.GetLevelById, and id1's level is
		// the one whose Prev chain is walked.
		return LevelsController.Instance.GetLevelById(id1).ComparePositionWith(LevelsController.Instance.GetLevelById(id2));
	}

    /// <summary>
    /// Сравнить положения уровней и вернуть Тру/Ложь о совпадении критериев сравнения оператора
    /// </summary>
    /// <param name="level1">Уровень 1</param>
    /// <param name="level2">Уровень 2</param>
    /// <param name="compareOperator">Оператор сравнения</param>
    /// <returns>Тру/Ложь о совпадении критериев сравнения оператора</returns>
    public static bool CompareLevelsPositions (LevelData level1, LevelData level2, LevelComparsionResult compareOperator)
	{
		LevelComparsionResult comparsionResult = level1.ComparePositionWith(level2);
		// True when the operator's flag is in the result; e.g. AfterOrSame matches both a level
		// equal to level2 and one that follows it.
		return comparsionResult.Has(compareOperator) ;
	}

    /// <summary>
    /// Сравнение положения уровней по их Id-шникам соблюдение логики сравнения
    /// </summary>
    /// <param name="id1">Id-шник первого уровня</param>
    /// <param name="id2">Id-шник второго уровня</param>
    /// <param name="compareOperator">Операция сравнения</param>
    /// <returns></returns>
    public static bool CompareLevelsPositions (string id1, string id2, LevelComparsionResult compareOperator)
	{
		// Same check by id, with both levels resolved through LevelsController.Instance.
		return CompareLevelsPositions (LevelsController.Instance.GetLevelById(id1),LevelsController.Instance.GetLevelById(id2), compareOperator);
	}
    #endregion
    /// <summary>
    /// Builds the name without extension, e.g. ("3", 2) gives "Level_3_2".
    /// </summary>
    public static string GetLevelFileName(string level, int stage)
    {
        return string.Format("Level_{0}_{1}", level, stage);
    }
    /// <summary>
    /// Inverse of GetLevelFileName that also accepts the ".xml" suffix; returns false with level
    /// null and stage 0 when the name has fewer than two parts or the stage is not an integer.
    /// </summary>
    public static bool GetLevelAndStageFromFileName(string fileName, out string level, out int stage)
    {
        // Strips every "Level_" and ".xml" then splits on '_', so "Level_15-1_1.xml" yields
        // ["15-1", "1"] and the hyphen in side-quest ids survives.
        string[] split = fileName
            .Replace("Level_", string.Empty)
            .Replace(".xml", string.Empty)
            .Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

        // A missing second part raises IndexOutOfRangeException and a non-numeric stage raises
        // FormatException; both land in the catch.
        try
        {
            level = split[0];
            stage = int.Parse(split[1]);

            return true;
        }
        catch (Exception)
        {
            level = null;
            stage = 0;

            return false;
        }
    }

    /// <summary>
    /// Scans levels from last to first and, for each stage not yet completed, returns a copy and
    /// raises a BulbLevelButtonEvent; completed stages are skipped. The result is in reverse input
    /// order.
    /// </summary>
    public static List<LevelDef> UpdateLevelsHighlight(List<LevelDef> levels, bool clearHighlight, bool allowScroll, bool disableAnimation = false)
    {
        var outLevelsList = new List<LevelDef>();
        // Only the first incomplete stage met (the last in the input) gets ScrollMapToLevel, and
        // only when not clearing and scrolling is allowed; after it shouldClear latches true.
        // Example: [A, B, C] with B and C incomplete, allowScroll true, clearHighlight false: C
        // scrolls, B does not, result [C, B].
        var shouldClear = clearHighlight || !allowScroll;
        for (var i = levels.Count - 1; i >= 0; i--)
        {
            var curLevel = levels[i];
            var isStageCompleted = LevelsController.Instance.IsStageCompleted(curLevel.Id, curLevel.Stage);

            if (!isStageCompleted)
            {
                outLevelsList.Add(new LevelDef
                {
                    Id = curLevel.Id,
                    Stage = curLevel.Stage
                });

                // CancelBulb follows clearHighlight alone, while scrolling also depends on
                // allowScroll.
                EventDispatcher.Instance.Raise(new BulbLevelButtonEvent
                {
                    Level = curLevel.Id,
                    Stage = curLevel.Stage,
                    ScrollMapToLevel = !shouldClear,
                    CancelBulb = clearHighlight,
                    AnimatedScroll = !disableAnimation
                });

                if (!shouldClear)
                {
                    shouldClear = true;
                }
            }
        }
        return outLevelsList;


    }

    /// <summary>
    /// Appends one StageData per consecutive entry from index sharing target's Id and stops at the
    /// first different LevelId; stages are numbered 1..n by position, not read from the entries.
    /// Example: three "Level_1" entries give stages 1, 2, 3.
    /// </summary>
    private static void AddStages(ref LevelData target, List<LevelDefComparable> levelsList, int index)
    {
        var Id = target.Id;
        var j = 0;
        for (var i = index; i < levelsList.Count; i++)
        {
            if (levelsList[i].LevelId != Id)
            {
                break;
            }

            var stageData = new StageData
            {
                Stage = j + 1, //1-based index
            };

            target.Stages.Add(stageData);

            j++;
        }
    }

    /// <summary>
    /// Turns a list grouped by level into a doubly linked chain in list order, adding each level to
    /// levelsData and to the returned list. levelList must be non-empty and each level's entries
    /// must be consecutive; a level reappearing later, or an Id already in levelsData, makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    public static List<LevelData> CreateLevelsData(ref Dictionary<string, LevelData> levelsData, List<LevelDefComparable> levelList)
    {
        var levels = new List<LevelData>();
        // The head has no predecessor, which is where ComparePositionWith's backward walk ends.
        var lastlvl = new LevelData(levelList[0]) {Prev = null};
                                                    
        AddStages(ref lastlvl, levelList, 0);

        levelsData.Add(lastlvl.Id, lastlvl);
        levels.Add(lastlvl);

        for (var i = 1; i < levelList.Count; i++)
        {
            var def = levelList[i];

            // Later entries of the level just created were already turned into stages by
            // AddStages, so they are skipped; this relies on a level's Id matching the LevelId of
            // its entries.
            if (lastlvl.Id == def.LevelId)
            {
                continue;
            }

            LevelData slvl = new LevelData(levelList[i])
            {
                Prev = lastlvl,
            };

            AddStages(ref slvl, levelList, i);

            levelsData.Add(slvl.Id, slvl);
            levels.Add(slvl);

            // Forward links are set on the previous node only once its successor exists, and Next
            // and NextInBranch point at the same level here.
            lastlvl.Next = slvl;
            lastlvl.NextInBranch = slvl;

            lastlvl = slvl;
        }
        return levels;
    }

    /// <summary>
    /// Entries are ordered and grouped by level as CreateLevelsData requires; each level has one to
    /// three stages, and the last id, 46, equals MAX_LEVEL.
    /// </summary>
    public static List<LevelDefComparable> LoadMainLine()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_0_1.xml",
            "Level_0_2.xml",

            "Level_1_1.xml",
            "Level_1_2.xml",
            "Level_1_3.xml",

            "Level_2_1.xml",
            "Level_2_2.xml",
            "Level_2_3.xml",

            "Level_3_1.xml",
            "Level_3_2.xml",
            "Level_3_3.xml",

            "Level_4_1.xml",
            "Level_4_2.xml",
            "Level_4_3.xml",

            "Level_5_1.xml",
            "Level_5_2.xml",
            "Level_5_3.xml",

            "Level_6_1.xml",
            "Level_6_2.xml",
            "Level_6_3.xml",

            "Level_7_1.xml",
            "Level_7_2.xml",
            "Level_7_3.xml",

            "Level_8_1.xml",
            "Level_8_2.xml",
            "Level_8_3.xml",

            "Level_9_1.xml",
            "Level_9_2.xml",
            "Level_9_3.xml",

            "Level_10_1.xml",
            "Level_10_2.xml",
            "Level_10_3.xml",

            "Level_11_1.xml",
            "Level_11_2.xml",
            "Level_11_3.xml",

            "Level_12_1.xml",
            "Level_12_2.xml",
            "Level_12_3.xml",

            "Level_13_1.xml",
            "Level_13_2.xml",
            "Level_13_3.xml",

            "Level_14_1.xml",

            "Level_15_1.xml",
            "Level_15_2.xml",
            "Level_15_3.xml",

            "Level_16_1.xml",

            "Level_17_1.xml",
            "Level_17_2.xml",
            "Level_17_3.xml",

            "Level_18_1.xml",

            "Level_19_1.xml",
            "Level_19_2.xml",
            "Level_19_3.xml",

            "Level_20_1.xml",
            "Level_20_2.xml",
            "Level_20_3.xml",

            "Level_21_1.xml",
            "Level_21_2.xml",
            "Level_21_3.xml",

            "Level_22_1.xml",

            "Level_23_1.xml",
            "Level_23_2.xml",
            "Level_23_3.xml",

            "Level_24_1.xml",
            "Level_24_2.xml",
            "Level_24_3.xml",

            "Level_25_1.xml",
            "Level_25_2.xml",
            "Level_25_3.xml",

            "Level_26_1.xml",

            "Level_27_1.xml",
            "Level_27_2.xml",
            "Level_27_3.xml",

            "Level_28_1.xml",
            "Level_28_2.xml",
            "Level_28_3.xml",

            "Level_29_1.xml",
            "Level_29_2.xml",
            "Level_29_3.xml",

            "Level_30_1.xml",
            "Level_30_2.xml",
            "Level_30_3.xml",

            "Level_31_1.xml",
            "Level_31_2.xml",
            "Level_31_3.xml",

            "Level_32_1.xml",
            "Level_32_2.xml",
            "Level_32_3.xml",

            "Level_33_1.xml",
                 
            "Level_34_1.xml",
            "Level_34_2.xml",
            "Level_34_3.xml",

            "Level_35_1.xml",
            "Level_35_2.xml",
            "Level_35_3.xml",

            "Level_36_1.xml",
            "Level_36_2.xml",
            "Level_36_3.xml",

            "Level_37_1.xml",
            "Level_37_2.xml",
            "Level_37_3.xml",

            "Level_38_1.xml",

            "Level_39_1.xml",
            "Level_39_2.xml",
            "Level_39_3.xml",

            "Level_40_1.xml",
            "Level_40_2.xml",
            "Level_40_3.xml",

            "Level_41_1.xml",
            "Level_41_2.xml",
            "Level_41_3.xml",

            "Level_42_1.xml",
            "Level_42_2.xml",
            "Level_42_3.xml",

            "Level_43_1.xml",
            "Level_43_2.xml",
            "Level_43_3.xml",

            "Level_44_1.xml",

            "Level_45_1.xml",
            "Level_46_1.xml",
            
        });
    }

    /// <summary>
    /// Side-quest ids carry a hyphenated suffix after a main level number, and each has a single
    /// stage.
    /// </summary>
    public static List<LevelDefComparable> LoadSideQuestArmy()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_15-1_1.xml",
            "Level_15-2_1.xml",
        });
    }

    public static List<LevelDefComparable> LoadSideQuestWater()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_17-1_1.xml",
            "Level_17-2_1.xml",
            "Level_17-3_1.xml",
        });
    }

    public static List<LevelDefComparable> LoadSideQuestMill()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_22-1_1.xml",
            "Level_22-2_1.xml",
            "Level_22-3_1.xml",
            "Level_22-4_1.xml",
        });
    }

    public static List<LevelDefComparable> LoadSideQuestBakery()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_26-1_1.xml",
            "Level_26-2_1.xml",
            "Level_26-3_1.xml",
            "Level_26-4_1.xml",
            "Level_26-5_1.xml",
        });
    }

    public static List<LevelDefComparable> LoadSideQuestBear()
    {
        return CheckAndParseLevelNames(new List<string>
        {
            "Level_33-1_1.xml",
            "Level_33-2_1.xml",
            "Level_33-3_1.xml",
            "Level_33-4_1.xml",
            "Level_33-5_1.xml",
        });
    }

    /// <summary>
    /// Keeps input order and does no validation of its own; parsing of each name is left to the
    /// LevelDefComparable constructor.
    /// </summary>
    private static List<LevelDefComparable> CheckAndParseLevelNames(List<string> listNames)
    {
        List<LevelDefComparable> levels = new List<LevelDefComparable>();

        foreach (var listName in listNames)
        {
            levels.Add(new LevelDefComparable(listName));
        }

        return levels;
    }

    /// <summary>
    /// True only for the five hard-coded ids, which are exactly the entries of LoadSideQuestArmy
    /// and LoadSideQuestWater; all other ids, other side quests included, return false.
    /// </summary>
    public static bool CheckIsLevelNotRealSideLevel(string id)
    {
        switch (id)
        {
            case "15-1":
            case "15-2":
            case "17-1":
            case "17-2":
            case "17-3":
                return true;
        }

        return false;
    }

    /// <summary>
    /// Builds a "World-..._stage" label by parsing "id_stage" with LevelDefComparable, without the
    /// "Level_" prefix or the extension.
    /// </summary>
    public static string GetLevelNameForAnalytics(string id, int stage)
    {
        if (!CheckIsLevelNotRealSideLevel(id))
        {
            LevelDefComparable levelDefID = new LevelDefComparable(id + "_" + stage);
            string levelNameForAnalytics = levelDefID.World + "-" + levelDefID.Level;
            // Non-main levels use LevelId in place of Level after the world prefix.
            if (!levelDefID.IsMain)
            {
                levelNameForAnalytics = levelDefID.World + "-" + levelDefID.LevelId;
            }

            levelNameForAnalytics += "_" + stage;
            return levelNameForAnalytics;
        }
        else
        {
            // The five listed ids keep their LevelId with '-' turned into '.', e.g. a LevelId of
            // "15-1" at stage 1 becomes "15.1_1" before World and a hyphen are prepended.
            LevelDefComparable levelDefID = new LevelDefComparable(id + "_" + stage);
            string levelNameForAnalytics = levelDefID.LevelId;
            levelNameForAnalytics = levelNameForAnalytics.Replace('-', '.');
            levelNameForAnalytics += "_" + stage;
            levelNameForAnalytics = levelDefID.World + "-" + levelNameForAnalytics;

            return levelNameForAnalytics;
        }
    }

    /// <summary>
    /// Stage 1 is only a placeholder so the id parses; the result is World-Level with no stage
    /// suffix, the same for every stage.
    /// </summary>
    public static string GetIgnoreLevelNameForAnalytics(string id)
    {
        //Чтобы избежать проблем с именами SideQuest
        LevelDefComparable levelDefID = new LevelDefComparable(id + "_" + 1);
        string levelNameForAnalytics = levelDefID.World + "-" + levelDefID.Level;
        return levelNameForAnalytics;
    }

    /// <summary>
    /// Main levels format the "main" mask with Id and stage; others use the "side" mask with Id
    /// only, so stage is ignored for them.
    /// </summary>
    public static string GetUserFriendlyLevelName(string id, int stage = 0)
    {
        LevelData level = LevelsController.Instance.GetLevelById(id);
        string userFriendlyName = level.IsMain ?
            string.Format(Localizator.Instance.Get("level.name.for.user.mask.main"), level.Id, stage) :
            string.Format(Localizator.Instance.Get("level.name.for.user.mask.side"), level.Id);
        return userFriendlyName;
    }
}
