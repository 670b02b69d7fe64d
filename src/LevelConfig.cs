/*
 * Reads one level definition from cached config text and exposes the parsed parts through getters.
 * Load calls the private constructor, which fetches the text from ConfigsCache, parses it with
 * ConfigHandler, and fills the boards, cell modifiers, souls, building and cells-killer
 * definitions, drop sequences, weights and rewards. Parsing also changes the shared GameManager
 * MissionController by clearing and adding missions. The level type is then read back from that
 * controller, so it depends on the missions registered while this level loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using Sellevo.Core;
using Sellevo.GameFramework;

/// <summary>
/// Instances are created only through Load. The getters return the internal lists, arrays and
/// dictionary themselves, so a caller that changes them changes this config.
/// </summary>
public class LevelConfig
{
	private LevelConfig(string path)
	{
		LoadFromResources(path);
	}

	/// <summary>
	/// When stage is not -1, a coin prize from GameData.Instanse.WinTier is appended after the
	/// rewards read from the file. Main-line levels that are not Collect use stage - 1 as the
	/// index, so stage 3 reads WinTier[2]. Side quests and Collect levels read WinTier[3].
	/// </summary>
	public static LevelConfig Load(string path, int stage = -1)
	{
		var result = new LevelConfig(path);
		if (stage != -1)
		{
			// LevelType is known only after the constructor has parsed the file and queried the
			// MissionController.
			if (result.IsMainLine && result.LevelType != LevelType.Collect)
			{
				stage--;
			}

			var winPrize = new Price
			{
				Currency = CurrencyType.Coin,
				Amount = GameData.Instanse.WinTier[stage],
			};

			result.Rewards.Add(winPrize);
		}

		return result;
	}

	public List<PieceType[,]> Fields
	{
		get { return m_fields; }
	}

	public int AutoFillPercent
	{
		get { return m_autoFillPercent; }
	}

	public string FirstDropSequence
	{
		get { return m_firstDropSequence; }
	}

	public List<Price> Rewards
	{
		get { return m_rewards; }
	}

	public CellModifierType[,] CellModifiers
	{
		get { return m_cellModifiers; }
	}

	public Dictionary<object, Container> Souls
	{
		get { return m_souls; }
	}

	public string SecondDropSequence
	{
		get { return m_secondDropSequence; }
	}

	public DropSequenceSwitch[] DropSequenceSwitch
	{
		get { return m_dropSequenceSwitch; }
	}

	public RandomPieceWeightModifier[] CustomDropWeights
	{
		get { return m_customDropWeights; }
	}

	public List<CellsPositions> CellPositions
	{
		get { return m_cellsPositions; }
	}

	public GameBoardBuildingDef GameBoardBuildingDef
	{
		get { return m_gameBoardBuildingDef; }
	}

	public string FilePath
	{
		get { return m_filePath; }
	}

	public bool IsSideQuest
	{
		get { return m_isSideQuest; }
	}

	public bool IsMainLine
	{
		get { return m_isMainLine; }
	}

	public CellsKillerDef CellsKillerDef
	{
		get { return m_cellsKillerDef; }
	}

	public LevelType LevelType
	{
		get { return m_levelType; }
	}

	/// <summary>
	/// Throws FileNotFoundException when the cache has no text, and a plain Exception when the text
	/// cannot be parsed. Any exception thrown while reading values is logged with the path and
	/// rethrown.
	/// </summary>
	private void LoadFromResources(string resourcePath)
	{
		m_filePath = resourcePath;
		string levelText = ConfigsCache.Instance.GetFileText(m_filePath, true);
		if (levelText != null)
		{
			var configHandler = new ConfigHandler(false, false);
			if (!configHandler.LoadFromString(levelText))
			{
				Logger.LogFormat("Can't load level: {0}", levelText);
				throw new Exception();
			}
			try 
			{
				// Boards are read from "field/cells", then "field/cells_1", "field/cells_2" and so
				// on, stopping at the first missing key or after 999 keys. If even "field/cells"
				// is missing, indexing m_cellsPositions[0] below throws.
				for (int i = 0; i < 999; i++)
				{
					string cellName = string.Format("field/cells{0}", (i == 0) ? string.Empty : "_" + i);
					var cellsPositions = configHandler.Data.GetValue<CellsPositions>(cellName, null);
					if(cellsPositions == null)
					{
						break;
					}

					// Each board's pieces are copied cell by cell into a new array that Fields
					// stores.
					var pieces = new PieceType[cellsPositions.Width, cellsPositions.Height];
					for(int x = 0; x < cellsPositions.Width; x++)
					{
						for(int y = 0; y < cellsPositions.Height; y++)
						{
							pieces[x, y] = cellsPositions.Pieces[x, y];
						}
					}
					m_fields.Add(pieces);
					m_cellsPositions.Add(cellsPositions);
				}

				// The first board alone sets the size of the modifier grid and of the soul scan.
				int width = m_cellsPositions[0].Width;
				int height = m_cellsPositions[0].Height;
				m_cellModifiers = new CellModifierType[width, height];

				if (configHandler.Data.IsValueExists("field/modifiers"))
				{
					// The modifiers grid is read over the first board's width and height, so it
					// must be at least that large.
					var modifiers = configHandler.Data.GetValue<CellsPositions>("field/modifiers");
					for (int i = 0; i < width; i++)
					{
						for (int j = 0; j < height; j++)
						{
							m_cellModifiers[i, j] = modifiers.Modifiers[i, j];
						}
					}
				}
				else
				{
					for (int i = 0; i < width; i++)
					{
						for (int j = 0; j < height; j++)
						{
							m_cellModifiers[i, j] = CellModifierType.Standard;
						}
					}
				}

				for (int x = 0; x < width; x++)
				{
					for (int y = 0; y < height; y++)
					{
						// Keys look like "field/soul_2-5" for x=2, y=5. Each found soul is stored
						// under a boxed CellPoint key.
						string soulConfig = string.Format("field/soul_{0}-{1}", x, y);
						if (configHandler.Data.IsValueExists(soulConfig))
						{
							var position = new CellPoint(x, y);
							m_souls.Add(position, configHandler.Data.GetValue<Container>(soulConfig));
						}
					}
				}

				if (configHandler.Data.IsValueExists("field/building"))
				{
					m_gameBoardBuildingDef = new GameBoardBuildingDef(configHandler.Data.GetValue<Container>("field/building"));
				}

                if (configHandler.Data.IsValueExists("cellsKiller"))
                {
                    m_cellsKillerDef = CellsKillerDef.Create(configHandler.Data.GetValue<Container>("cellsKiller"));
                }

				if (configHandler.Data.IsValueExists("missions"))
				{
                    // Missions are cleared only when the level has a "missions" key. Without one,
                    // the building missions below are added without any clearing first.
                    GameManager.Instance.MissionController.ClearMissions();

					var missionList = configHandler.Data.GetValue<Container>("missions").ValuesAsList;
					foreach (object missionValue in missionList)
					{
						var mission = (MissionValue) missionValue;
                        GameManager.Instance.MissionController.AddMission(mission.GetValue());
					}
				}

				// Building missions are registered after the missions listed in the file.
				if (m_gameBoardBuildingDef != null)
				{
					foreach (var mission in m_gameBoardBuildingDef.Missions)
					{
                        GameManager.Instance.MissionController.AddMission(mission);
					}
				}

				m_autoFillPercent = configHandler.Data.GetValue<int>("autoFillPercent", 0);

				// "dropSequence/first" wins over "pieceDropSequence". If neither key exists,
				// FirstDropSequence stays null.
				if (configHandler.Data.IsValueExists("dropSequence/first"))
				{
					m_firstDropSequence = configHandler.Data.GetValue<string>("dropSequence/first");
				}
				else if (configHandler.Data.IsValueExists("pieceDropSequence")) // Legacy support
				{
					m_firstDropSequence = configHandler.Data.GetValue<string>("pieceDropSequence");
				}

				// When the level has no "dropSequence/second" key, this fixed sequence string is
				// used.
				m_secondDropSequence = configHandler.Data.IsValueExists("dropSequence/second")
					                       ? configHandler.Data.GetValue<string>("dropSequence/second")
					                       : "$R(200, CRx:0, LTx:0, A3x:0.5)";

				// Tokens are separated by spaces and read as "move" or "move:length". For example,
				// "10:5 30" yields Move=10, Lenght=5 and Move=30, Lenght=int.MaxValue. When the
				// key is absent, the result is an empty array rather than null.
				if (configHandler.Data.IsValueExists("dropSequence/switch"))
				{
					var dropSwitchesAsList = configHandler.Data.GetValue<string>("dropSequence/switch").Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries).ToList();
					m_dropSequenceSwitch = new DropSequenceSwitch[dropSwitchesAsList.Count];
					for (int i = 0; i < dropSwitchesAsList.Count; i++)
					{
						var switchValues     = dropSwitchesAsList[i].Split(':');
						var dropSequenceSwitch = new DropSequenceSwitch
						                         {
							                         Move = int.Parse(switchValues[0]),
							                         Lenght = (switchValues.Length == 2) ? int.Parse(switchValues[1]) : int.MaxValue,
						                         };
						m_dropSequenceSwitch[i] = dropSequenceSwitch;
					}
				}
				else
				{
					m_dropSequenceSwitch = new DropSequenceSwitch[0];
				}

				// Each space-separated token is split on "x:", so "ABx:1.5" gives "AB" and "1.5".
				// The first part is expanded by RestorePieceNameFromAbbreviation and parsed as a
				// PieceType. The coefficient is parsed with the invariant culture, so it needs a
				// dot decimal. When the key is absent, the result is an empty array.
				if (configHandler.Data.IsValueExists("dropSequence/weights"))
				{
					var weightModifiersAsList = configHandler.Data.GetValue<string>("dropSequence/weights").Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries).ToList();
					m_customDropWeights = new RandomPieceWeightModifier[weightModifiersAsList.Count];
					for (int i = 0; i < weightModifiersAsList.Count; i++)
					{
						var weightModifiersValues = weightModifiersAsList[i].Split(new[] {"x:"}, StringSplitOptions.RemoveEmptyEntries);
						var randomPieceWeightModifier = new RandomPieceWeightModifier();
						var pieceType             = weightModifiersValues[0].RestorePieceNameFromAbbreviation().ParseEnum<PieceType>();
						var coeff                 = float.Parse(weightModifiersValues[1], CultureInfo.InvariantCulture);
						randomPieceWeightModifier.PieceType = pieceType;
						randomPieceWeightModifier.Coef      = coeff;
						m_customDropWeights[i] = randomPieceWeightModifier;
					}
				}
				else
				{
					m_customDropWeights = new RandomPieceWeightModifier[0];
				}

				// IsMainLine is always the opposite of IsSideQuest, which defaults to false.
				m_isSideQuest = configHandler.Data.GetValue("isSideQuest", false);
				m_isMainLine = !m_isSideQuest;

				string levelName;
				int stage;
				LevelUtils.GetLevelAndStageFromFileName(m_filePath, out levelName, out stage);
				// The "reward" container is required. Each entry's key is parsed as a
				// CurrencyType, and its int value is wrapped as an ObscuredInt amount.
				var rewardDict = configHandler.Data.GetValue<Container>("reward").ValuesAsDictionary<int>();
				foreach (var prize in rewardDict)
				{
					var price = new Price
					{
						Amount = (ObscuredInt) prize.Value,
						Currency = prize.Key.ParseEnum<CurrencyType>()
					};
					m_rewards.Add(price);
				}

				// The checks run in order, so a later match overrides an earlier one: Collect wins
				// over Sheriff, and Sheriff wins over Default. The Collect check asks the
				// MissionController, which now includes the missions added above.
				m_levelType = LevelType.Default;

				if (m_cellsKillerDef != null)
				{
					m_levelType = LevelType.Sheriff;
				}

				if (GameManager.Instance.MissionController.GetCurrentCollectMission() != null)
				{
					m_levelType = LevelType.Collect;
				}
			}
			catch (Exception ex)
			{
				Logger.LogError("Error when load file: " + m_filePath + "\n" + ex.Message + "\n" + ex.StackTrace);
				throw;
			}
		}
		else
		{
			throw new System.IO.FileNotFoundException(m_filePath);
		}
	}

	#region fields

	/// <summary>
	/// Sized from the first board, and filled from "field/modifiers" or with Standard everywhere.
	/// </summary>
	private CellModifierType[,] m_cellModifiers;
	private readonly List<PieceType[,]>              m_fields              = new List<PieceType[,]>();
	/// <summary>
	/// Keys are boxed CellPoint values for board cells that have a soul entry.
	/// </summary>
	private readonly Dictionary<object, Container>  m_souls               = new Dictionary<object, Container>();
	private readonly List<CellsPositions>           m_cellsPositions      = new List<CellsPositions>();
	private readonly List<Price> m_rewards = new List<Price>();
	private          bool                           m_isSideQuest;
	private          bool                           m_isMainLine;
	private          string                         m_filePath;
	private          int                            m_autoFillPercent;
	private          string                         m_firstDropSequence;
	private          string                         m_secondDropSequence;
	private          DropSequenceSwitch[]           m_dropSequenceSwitch;
	private          RandomPieceWeightModifier[]    m_customDropWeights;
	private          GameBoardBuildingDef           m_gameBoardBuildingDef;
	/// <summary>
	/// Set only when the file has a "cellsKiller" entry. When set, it makes the level Sheriff
	/// unless a collect mission is present.
	/// </summary>
	private          CellsKillerDef                 m_cellsKillerDef;
	private          LevelType                      m_levelType;

	#endregion
}
