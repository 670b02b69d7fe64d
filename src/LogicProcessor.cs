using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Automator;
using CodeStage.AntiCheat.ObscuredTypes;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class LogicProcessor : MonoBehaviour
{
	private const int PIECE_COUNT_FOR_MATCH = 3;

	private GameBoardSettings m_gameBoardSettings;

	private GameBoard m_gameBoard;

	private GameBoardRenderer m_gameBoardRenderer;

	private PieceType[,] m_logicMatrix;
	private Dictionary<object, PieceSoul> m_souls;
	private Piece m_droppedPiece;
	private PieceSoul m_droppedPieceSoul;
	private StepFlags m_stepFlags;
	private StepFlags m_defaultStepFlags;

	private CellModifierType[,] m_modifiersMatrix;

	private readonly Dictionary<CellPoint, bool> m_crystalPointsCache = new Dictionary<CellPoint, bool>();

	private List<MatchStepDef> m_currentStepMatches;
	private List<CellPoint> m_currentStepUpgradedPieces;
	private List<GameBoardAnimationMatch> m_matchAnimations;
	private List<BonusDef> m_currentStepBonuses;

	public StepFlags DefaultStepFlags
	{
		get
		{
			return m_defaultStepFlags;
		}
	}

	public void AddPermanentStepFlag(StepFlags flag)
	{
		m_defaultStepFlags = m_defaultStepFlags.Add(flag);
		m_stepFlags = m_stepFlags.Add(flag);
	}

	public void RemovePermanentStepFlag(StepFlags flag)
	{
		m_defaultStepFlags = m_defaultStepFlags.Remove(flag);
		m_stepFlags = m_stepFlags.Remove(flag);
	}

	private void Start()
	{
		Init();
	}

	private void AnimateAll(bool allowFastForward)
	{
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			m_gameBoardRenderer.AnimateAll(true);
		}
	}

	private void AddAnimationToQueue(GameBoardAnimation anim)
	{
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			m_gameBoardRenderer.AddAnimationToQueue(anim);
		}
	}

	public void Init()
	{
		m_gameBoardSettings = GetComponent<GameBoardSettings>();
		m_gameBoard = GetComponent<GameBoard>();
		m_gameBoardRenderer = GetComponent<GameBoardRenderer>();
	}

	public void Step(PieceDragSourceDef pieceDragSourceDef, Piece piece, CellPoint? point, ref PieceType[,] logicMatrix, ref CellModifierType[,] modifiersMatrix, ref Dictionary<object, PieceSoul> souls, out bool isLevitation)
	{
		Logger.Log(string.Format("Logic processor: Step\npieceDragSource: {0}-{3}, PieceType: {1}, point: {2}", pieceDragSourceDef.Id, piece.CurrentType, point.HasValue ? point.ToString() : "null", pieceDragSourceDef.Tag));
		PieceType currentType = piece.CurrentType;
		m_stepFlags = m_defaultStepFlags;
		m_matchAnimations = null;
		// Step works on clones of the board, modifiers and souls and writes them back only at the
		// end, so the caller's data stays untouched until every rule for the move has run.
		m_logicMatrix = (PieceType[,])logicMatrix.Clone();
		m_modifiersMatrix = (CellModifierType[,])modifiersMatrix.Clone();
		m_souls = souls.Clone();
		m_droppedPiece = piece;
		// The dropped piece's soul is still keyed by its drag source here; placing the piece later
		// renames that key to the drop cell.
		m_souls.TryGetValue(pieceDragSourceDef.Id, out m_droppedPieceSoul);
		m_currentStepMatches = new List<MatchStepDef>();
		m_currentStepUpgradedPieces = new List<CellPoint>();
		m_currentStepBonuses = new List<BonusDef>();
		if (point.HasValue)
		{
			CellPoint value = point.Value;
			bool flag = TryUseCrystal(currentType, pieceDragSourceDef.Id, value);
			// Tools are tried in order and the first one that handles the drop wins; a plain
			// placement happens only when none of them claims it. A crystal that finds no match
			// still counts as handled and leaves the cell Free.
			if (!(flag || TryUseSaw(currentType, pieceDragSourceDef.Id, value) || TryUseHelicopter(currentType, value, pieceDragSourceDef.Tag) || TryToPlaceWalkingOrTeleportingPiece(currentType, pieceDragSourceDef.Id, value)))
			{
				PlaceCommonPiece(currentType, pieceDragSourceDef.Id, value);
			}
		}
		// Blocked walking pieces are upgraded before teleporting and fog run, so fog clearing sees
		// the cells they upgraded.
		ProcessWalkingPiecesBlock(point, pieceDragSourceDef.Id, currentType == PieceType.Saw);
		ProcessTeleportingPieces(pieceDragSourceDef.Id);
		// point.Value is read here without a HasValue check, so every call that reaches this line
		// must pass a drop point.
		ProcessFogOfWar(point.Value, pieceDragSourceDef.Id, currentType == PieceType.Saw);
		isLevitation = false;
		bool flag4 = false;
		bool flag5 = false;
		if (m_currentStepMatches.Count > 0)
		{
			// The last match step is the levitation candidate unless matches at several distinct
			// points choose a different one below.
			int num3 = m_currentStepMatches.Count - 1;
			if (!m_stepFlags.Has(StepFlags.SkipLevitation))
			{
				bool flag2 = true;
				if (m_currentStepMatches.Count > 1)
				{
					// Matches at more than one cell mean several chains ran in one move. Only the
					// final piece at each cell is kept, and the first of those that levitates
					// picks the candidate step.
					int num = m_currentStepMatches.Select((MatchStepDef e) => e.matchPoint).Distinct().Count();
					if (num > 1)
					{
						flag2 = false;
						List<KeyValuePair<CellPoint, PieceType>> list = new List<KeyValuePair<CellPoint, PieceType>>();
						foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
						{
							CellPoint matchPoint = currentStepMatch.matchPoint;
							KeyValuePair<CellPoint, PieceType> keyValuePair = list.FirstOrDefault((KeyValuePair<CellPoint, PieceType> e) => e.Key.Equals(matchPoint));
							KeyValuePair<CellPoint, PieceType> item = new KeyValuePair<CellPoint, PieceType>(matchPoint, currentStepMatch.newPiece);
							// A KeyValuePair equal to default marks "not found" from
							// FirstOrDefault, so an older entry for the same cell is dropped and
							// the later result replaces it.
							if (!keyValuePair.Equals(default(KeyValuePair<CellPoint, PieceType>)))
							{
								list.Remove(keyValuePair);
							}
							list.Add(item);
						}
						foreach (KeyValuePair<CellPoint, PieceType> match in list)
						{
							flag4 = PieceFactory.Instance.GetPieceAsPiece(match.Value).Levitation;
							if (flag4)
							{
								KeyValuePair<CellPoint, PieceType> levitationMatch = match;
								num3 = m_currentStepMatches.IndexOf(m_currentStepMatches.First((MatchStepDef e) => e.matchPoint.Equals(levitationMatch.Key) && e.newPiece == levitationMatch.Value));
								break;
							}
						}
					}
				}
				if (flag2)
				{
					PieceType newPiece = m_currentStepMatches[num3].newPiece;
					flag4 = PieceFactory.Instance.GetPieceAsPiece(newPiece).Levitation;
				}
			}
			// From here on num3 is -1 whenever no levitation takes place.
			if (!flag4)
			{
				num3 = -1;
			}
			if (flag4)
			{
				List<PieceType> list2 = new List<PieceType>();
				foreach (MatchStepDef currentStepMatch2 in m_currentStepMatches)
				{
					list2.Add(currentStepMatch2.newPiece);
				}
				// If this move already wins the mission, levitation is cancelled so the win is not
				// held back, and the respawn is later told not to spawn a new piece.
				flag5 = GameManager.Instance.MissionController.CheckIsWinOnNextMove(0, list2, m_currentStepBonuses);
				if (flag5)
				{
					flag4 = false;
				}
			}
			if (flag4)
			{
				CellPoint matchPoint2 = m_currentStepMatches[num3].matchPoint;
				PieceType type = m_logicMatrix[matchPoint2.x, matchPoint2.y];
				// The match cell is freed for a moment so that it counts as a possible landing
				// spot. Levitation needs at least one free neighbour as well, meaning more than
				// one cell in the list; otherwise the piece is put back and levitation is dropped.
				m_logicMatrix[matchPoint2.x, matchPoint2.y] = PieceType.Free;
				List<CellPoint> list3 = FindFreeCellsNearPoint(matchPoint2, m_logicMatrix);
				list3.Add(matchPoint2);
				if (list3.Count > 1)
				{
					// The levitating piece's soul moves to the RespawnLevitation key so it follows
					// the piece when it is dropped again.
					m_souls.RenameKey(matchPoint2, PieceDragSource.RespawnLevitation);
					EventDispatcher.Instance.Raise(new UnlockGameboarCellsEvent
					{
						LockOtherCells = true,
						Cells = list3
					});
					if (m_matchAnimations != null)
					{
						int num4 = 0;
						if (m_matchAnimations.Count > 0)
						{
							// With several match animations, the one whose first step sits on the
							// levitation cell gets the highlight; with none, index 0 is used.
							num4 = m_matchAnimations.IndexOf(m_matchAnimations.First((GameBoardAnimationMatch e) => e.ListOfMatchSteps[0].matchPoint.Equals(matchPoint2)));
						}
						m_matchAnimations[num4].AllowLevitation = true;
						m_matchAnimations[num4].CellsToHighlightForLevitation = list3;
					}
					isLevitation = true;
				}
				else
				{
					m_logicMatrix[matchPoint2.x, matchPoint2.y] = type;
					flag4 = false;
				}
			}
			for (int i = 0; i < m_currentStepMatches.Count; i++)
			{
				MatchStepDef matchStepDef = m_currentStepMatches[i];
				// When levitating, the levitating match step raises no build event; that piece counts as
				// built only once it is placed from levitation.
				if (i == num3 && flag4)
				{
					continue;
				}
				EventDispatcher.Instance.Raise(new PieceBuildedEvent(matchStepDef.newPiece, null, pieceDragSourceDef.Id, point.Value, i + 1));
			}
		}
		// Walking pieces stay put while a piece levitates and after a helicopter or saw move.
		if (!flag4 && currentType != PieceType.Helicopter && currentType != PieceType.Saw)
		{
			ProcessWalkingPiecesMove(point, pieceDragSourceDef.Id);
		}
		// flag6 is true when some chest reached its max level on this move. It is reported as
		// UnlockChest only for drops from levitation.
		bool flag6 = ProcessGrowingPieces(point.Value, pieceDragSourceDef.Id, flag4);
		if (pieceDragSourceDef.Id == PieceDragSource.OpenChest && !flag4)
		{
			ProccessOpenGrowingPiece(point.Value);
		}
		EventDispatcher.Instance.Raise(new BonusesDroppedEvent
		{
			Bonuses = m_currentStepBonuses
		});
		if (flag5)
		{
			// Set after the chest and growing steps, since those can also add this flag, and
			// before the source switch reads it.
			m_stepFlags |= StepFlags.SkipSpawnNewPieceInRespawn;
		}
		switch (pieceDragSourceDef.Id)
		{
			case PieceDragSource.Respawn:
			case PieceDragSource.RespawnLevitation:
				if (!m_stepFlags.Has(StepFlags.SkipSpawnNewPieceInRespawn))
				{
					if (flag4)
					{
						EventDispatcher.Instance.Raise(new RespawnSetNoneEvent(false, m_souls));
					}
					else
					{
						EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent
						{
							Matrix = m_logicMatrix,
							ModifiersMatrix = m_modifiersMatrix,
							Souls = m_souls
						});
					}
				}
				else
				{
					EventDispatcher.Instance.Raise(new RespawnSetNoneEvent(true, m_souls));
				}
				break;
			case PieceDragSource.Storage:
				EventDispatcher.Instance.Raise(new CleanStorageEvent());
				EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent
				{
					Source = PieceDragSource.Respawn
				});
				break;
			case PieceDragSource.Shop:
				EventDispatcher.Instance.Raise(new UpdateItemShopEvent
				{
					PieceType = currentType
				});
				break;
			case PieceDragSource.Inventory:
				EventDispatcher.Instance.Raise(new UpdateInventoryPieceEvent
				{
					Tag = pieceDragSourceDef.Tag
				});
				EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent
				{
					Source = PieceDragSource.Respawn
				});
				break;
			case PieceDragSource.Helipad:
				if (currentType != PieceType.Helicopter)
				{
					EventDispatcher.Instance.Raise(new UpdateHelipadPieceEvent
					{
						Tag = pieceDragSourceDef.Tag
					});
					EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent
					{
						Source = PieceDragSource.Respawn
					});
				}
				else
				{
					EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent
					{
						Source = PieceDragSource.Helipad
					});
				}
				break;
			case PieceDragSource.OpenChest:
				break;
			default:
				// Any drag source not listed here is treated as a programming error.
				throw new ArgumentOutOfRangeException();
		}
		// A levitation that starts from any source other than a levitation drop clears the respawn
		// region, so the player must place the floating piece first.
		if (pieceDragSourceDef.Id != PieceDragSource.RespawnLevitation && flag4)
		{
			EventDispatcher.Instance.Raise(new RespawnSetNoneEvent(true, m_souls));
		}
		if (flag4)
		{
			EventDispatcher.Instance.Raise(new ToggleRegionsForPieceEvent
			{
				Animated = true,
				Enabled = false,
				Sources = new HashSet<PieceDragSource>
				{
					PieceDragSource.Storage,
					PieceDragSource.Helipad,
					PieceDragSource.Respawn,
					PieceDragSource.Inventory
				}
			});
			EventDispatcher.Instance.Raise(new StartPieceLevitation());
		}
		else
		{
			EventDispatcher.Instance.Raise(new ToggleRegionsForPieceEvent
			{
				Enabled = true,
				Sources = new HashSet<PieceDragSource>
				{
					PieceDragSource.Storage,
					PieceDragSource.Helipad,
					PieceDragSource.Inventory
				}
			});
		}
		// The crystal cache is valid for one board state only, and the board changes on every
		// step.
		m_crystalPointsCache.Clear();
		AnimateAll(true);
		logicMatrix = (PieceType[,])m_logicMatrix.Clone();
		modifiersMatrix = (CellModifierType[,])m_modifiersMatrix.Clone();
		souls = m_souls.Clone();
		if (pieceDragSourceDef.Id == PieceDragSource.RespawnLevitation)
		{
			EventDispatcher.Instance.Raise(new MoveMadeEvent
			{
				LevitationStarted = flag4,
				PiecePlacedFromLevitation = true,
				UnlockChest = flag6,
				PlacedPieceType = piece.CurrentType,
				PlacedPieceSoul = m_droppedPieceSoul,
				IsMatch = (m_currentStepMatches.Count > 0)
			});
		}
		else
		{
			EventDispatcher.Instance.Raise(new MoveMadeEvent
			{
				LevitationStarted = flag4,
				OpenChest = (pieceDragSourceDef.Id == PieceDragSource.OpenChest),
				HelipadTake = (pieceDragSourceDef.Id == PieceDragSource.Inventory && currentType == PieceType.Helicopter),
				PlacedPieceType = piece.CurrentType,
				PlacedPieceSoul = m_droppedPieceSoul,
				IsMatch = (m_currentStepMatches.Count > 0)
			});
		}
	}

	/// <summary>
	/// Fog lifts from match cells, from cells next to matched or upgraded pieces, and from a saw's
	/// target and its neighbours. A chest-open drop leaves fog alone.
	/// </summary>
	private void ProcessFogOfWar(CellPoint p, PieceDragSource pieceDragSource, bool isSaw = false)
	{
		if (pieceDragSource == PieceDragSource.OpenChest)
		{
			return;
		}
		GameBoardAnimationClearFog animation = new GameBoardAnimationClearFog
		{
			Points = new HashSet<CellPoint>()
		};
		if (isSaw)
		{
			if (m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar))
			{
				animation.Points.Add(p);
				m_modifiersMatrix[p.x, p.y] &= ~CellModifierType.FogOfWar;
			}
			List<CellPoint> cellsNearPoint = GetCellsNearPoint(p);
			foreach (CellPoint item in cellsNearPoint)
			{
				if (m_modifiersMatrix[item.x, item.y].Has(CellModifierType.FogOfWar))
				{
					animation.Points.Add(item);
					m_modifiersMatrix[item.x, item.y] &= ~CellModifierType.FogOfWar;
				}
			}
		}
		HashSet<CellPoint> hashSet = new HashSet<CellPoint>();
		for (int i = 0; i < m_modifiersMatrix.GetLength(0); i++)
		{
			for (int j = 0; j < m_modifiersMatrix.GetLength(1); j++)
			{
				CellModifierType cellModifierType = m_modifiersMatrix[i, j];
				if (cellModifierType.Has(CellModifierType.FogOfWar))
				{
					hashSet.Add(new CellPoint(i, j));
				}
			}
		}
		// Once no fog remains on the board, only the cells the saw cleared still need an
		// animation.
		if (hashSet.Count == 0)
		{
			if (animation.Points.Count > 0)
			{
				AddAnimationToQueue(animation);
			}
			return;
		}
		HashSet<CellPoint> hashSet2 = new HashSet<CellPoint>();
		foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
		{
			hashSet2.Add(currentStepMatch.matchPoint);
			foreach (KeyValuePair<CellPoint, PieceSoul> matchedPiece in currentStepMatch.matchedPieces)
			{
				List<CellPoint> cellsNearPoint2 = GetCellsNearPoint(matchedPiece.Key);
				foreach (CellPoint item2 in cellsNearPoint2)
				{
					hashSet2.Add(item2);
				}
			}
			List<CellPoint> cellsNearPoint3 = GetCellsNearPoint(currentStepMatch.matchPoint);
			foreach (CellPoint item3 in cellsNearPoint3)
			{
				hashSet2.Add(item3);
			}
		}
		foreach (CellPoint currentStepUpgradedPiece in m_currentStepUpgradedPieces)
		{
			List<CellPoint> cellsNearPoint4 = GetCellsNearPoint(currentStepUpgradedPiece);
			hashSet2.Add(currentStepUpgradedPiece);
			foreach (CellPoint item4 in cellsNearPoint4)
			{
				hashSet2.Add(item4);
			}
		}
		foreach (CellPoint item5 in hashSet2)
		{
			if (hashSet.Contains(item5))
			{
				m_modifiersMatrix[item5.x, item5.y] &= ~CellModifierType.FogOfWar;
				hashSet.Remove(item5);
				animation.Points.Add(item5);
			}
		}
		if (animation.Points.Count > 0)
		{
			AddAnimationToQueue(animation);
		}
	}

	private void ProccessOpenGrowingPiece(CellPoint dropPoint)
	{
		// The cast assumes a chest-open drop always targets a cell whose soul is a ChestSoul; any
		// other soul throws.
		ChestSoul chestSoul = (ChestSoul)m_souls[dropPoint];
		if (chestSoul.IsOpened())
		{
			GameBoardAnimationChest animation = new GameBoardAnimationChest
			{
				Point = dropPoint
			};
			// An opened chest blocks the next respawn piece, and its rewards go into this step's
			// bonuses.
			m_stepFlags |= StepFlags.SkipSpawnNewPieceInRespawn;
			animation.Open = true;
			animation.Bonuses = new List<BonusDef>();
			foreach (Price rewardResource in chestSoul.RewardResources)
			{
				BonusDef bonusDef2 = new BonusDef
				{
					Amount = (int)rewardResource.Amount,
					CurrencyType = rewardResource.Currency
				};
				animation.Bonuses.Add(bonusDef2);
				m_currentStepBonuses.Add(bonusDef2);
			}
			animation.RewardItem = chestSoul.RewardItem;
			m_logicMatrix[dropPoint.x, dropPoint.y] = PieceType.Free;
			m_souls.Remove(dropPoint);
			AddAnimationToQueue(animation);
			EventDispatcher.Instance.Raise(new OpenChestStartEvent());
			EventDispatcher.Instance.Raise(new RespawnSetNoneEvent(true, m_souls));
		}
	}

	/// <summary>
	/// Each growing piece (chest) next to a match step's cells gains one level per step it touches,
	/// so a 3-step chain that touches it each time adds 3. The method returns true if any chest
	/// reached max level on this move.
	/// </summary>
	private bool ProcessGrowingPieces(CellPoint dropPoint, PieceDragSource pieceDragSource, bool levitation)
	{
		bool result = false;
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Growing);
		if (cellsWithPieceWithBehaviour.Count == 0)
		{
			return false;
		}
		Dictionary<CellPoint, List<int>> dictionary = new Dictionary<CellPoint, List<int>>();
		List<HashSet<CellPoint>> list = new List<HashSet<CellPoint>>();
		foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
		{
			HashSet<CellPoint> hashSet = new HashSet<CellPoint>();
			hashSet.Add(currentStepMatch.matchPoint);
			foreach (CellPoint key in currentStepMatch.matchedPieces.Keys)
			{
				// Walls among matched cells do not count as contact points for chests.
				if (m_logicMatrix[key.x, key.y] != PieceType.Wall)
				{
					hashSet.Add(key);
				}
			}
			list.Add(hashSet);
		}
		foreach (CellPoint item2 in cellsWithPieceWithBehaviour)
		{
			List<CellPoint> cellsNearPoint = GetCellsNearPoint(item2);
			foreach (CellPoint item in cellsNearPoint)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// The first pass only picks chests that touch at least one step; the per-step
					// counts are filled in next.
					if (!dictionary.ContainsKey(item2) && list[i].Contains(item))
					{
						dictionary.Add(item2, new List<int>());
						break;
					}
				}
			}
		}
		CellPoint[] array = dictionary.Keys.ToArray();
		foreach (CellPoint cellPoint in array)
		{
			List<CellPoint> other = GetCellsNearPoint(cellPoint);
			for (int k = 0; k < list.Count; k++)
			{
				// CountByMatchSteps gets one entry per match step, 1 or 0, in step order, so the
				// animation can show which step grew the chest.
				dictionary[cellPoint].Add(0);
				HashSet<CellPoint> hashSet2 = list[k];
				if (other.Intersect(hashSet2).Any())
				{
					dictionary[cellPoint][k] = 1;
				}
			}
		}
		foreach (KeyValuePair<CellPoint, List<int>> item3 in dictionary)
		{
			CellPoint key2 = item3.Key;
			int num = dictionary[key2].Sum((int e) => e);
			ChestSoul chestSoul = (ChestSoul)m_souls[key2];
			int currentLevel = chestSoul.CurrentLevel;
			bool flag = chestSoul.IncLevel(num);
			if (!result)
			{
				// Only the first crossing to max level counts; a chest that was already at max
				// does not count again.
				result = (chestSoul.MaxLevel == chestSoul.CurrentLevel && currentLevel != chestSoul.MaxLevel);
			}
			if (flag)
			{
				GameBoardAnimationChest animation = new GameBoardAnimationChest
				{
					Point = key2,
					CountByMatchSteps = dictionary[key2]
				};
				AddAnimationToQueue(animation);
			}
		}
		return result;
	}

	private void ProcessTeleportingPieces(PieceDragSource pieceDragSource)
	{
		if (pieceDragSource == PieceDragSource.OpenChest)
		{
			return;
		}
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Teleporting);
		if (cellsWithPieceWithBehaviour.Count == 0)
		{
			return;
		}
		List<CellPoint> freeCells = FindAllCellsWithType(PieceType.Free);
		foreach (CellPoint item in cellsWithPieceWithBehaviour)
		{
			if (freeCells.Count == 0)
			{
				break;
			}
			// In bot modes the target is always the first free cell, so runs repeat exactly. Each
			// free cell is taken at most once, and teleporters past the last free cell stay put.
			int num = RandomUtils.IntRange(0, freeCells.Count);
			if (Bot.Instance.Mode != BotMode.None)
			{
				num = 0;
			}
			CellPoint cellPoint = freeCells[num];
			freeCells.RemoveAt(num);
			PieceType pieceType = m_logicMatrix[item.x, item.y];
			m_logicMatrix[cellPoint.x, cellPoint.y] = pieceType;
			m_logicMatrix[item.x, item.y] = PieceType.Free;
			m_souls.RenameKey(item, cellPoint);
			GameBoardAnimationTeleport animation = new GameBoardAnimationTeleport
			{
				From = item,
				To = cellPoint,
				PieceType = pieceType
			};
			AddAnimationToQueue(animation);
		}
	}

	private void ProcessWalkingPiecesBlock(CellPoint? dropPoint, PieceDragSource pieceDragSource, bool isSaw = false)
	{
		if (pieceDragSource == PieceDragSource.OpenChest)
		{
			return;
		}
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Walking);
		if (cellsWithPieceWithBehaviour.Count == 0)
		{
			return;
		}
		// A blocked walking piece is one whose connected group of walking pieces cannot reach any
		// free or teleporting cell.
		List<CellPoint> list = cellsWithPieceWithBehaviour.Where(IsWalkingBlocked).ToList();
		Logger.Log("blockedCells.count " + list.Count);
		// A saw dropped on fog only clears that fog and leaves walking pieces alone.
		if (isSaw && m_modifiersMatrix[dropPoint.Value.x, dropPoint.Value.y].Has(CellModifierType.FogOfWar))
		{
			return;
		}
		// Without a saw, every group of blocked walkers is upgraded. With a saw, this path runs
		// only when more than one blocked cell exists and the saw hit one of them; other saw cases
		// go to the branch below.
		if ((list.Count > 0 && !isSaw) || (list.Count > 1 && list.Exists((CellPoint c) => c.Equals(dropPoint)) && isSaw))
		{
			List<List<CellPoint>> blockedRegions = new List<List<CellPoint>>();
			while (list.Count > 0)
			{
				CellPoint firstCell = list[0];
				PieceType regionType = m_logicMatrix[firstCell.x, firstCell.y];
				List<CellPoint> region = FindRegionFilled(firstCell, regionType, m_logicMatrix, true);
				blockedRegions.Add(region);
				foreach (CellPoint regionCell in region)
				{
					list.Remove(regionCell);
				}
			}
			// This initial target is overwritten inside the loop; the later loop also reads
			// regionPiece from the last region handled.
			CellPoint targetCell = blockedRegions[0][0];
			Piece regionPiece = null;
			List<CellPoint> upgradedCells = new List<CellPoint>();
			foreach (List<CellPoint> region in blockedRegions)
			{
				targetCell = dropPoint.HasValue ? FindClosestCell(region, dropPoint.Value) : region[0];
				PieceType regionType = m_logicMatrix[targetCell.x, targetCell.y];
				regionPiece = PieceFactory.Instance.GetPieceAsPiece(regionType);
				if (regionPiece.NextType == PieceType.None)
				{
					continue;
				}
				PieceType nextType = regionPiece.NextType;
				foreach (CellPoint regionCell in region)
				{
					m_currentStepUpgradedPieces.Add(regionCell);
					m_logicMatrix[regionCell.x, regionCell.y] = nextType;
					// Walking pieces must not carry souls; any soul found is removed and logged.
					if (m_souls.Remove(regionCell))
					{
						Logger.LogError("Souls not supported for walking pieces");
					}
					upgradedCells.Add(regionCell);
					PieceSoul soul;
					if (m_souls.TryGetValue(regionCell, out soul))
					{
						Logger.LogError("Souls not supported for walking pieces");
					}
					EventDispatcher.Instance.Raise(new PieceBuildedEvent(nextType, soul, pieceDragSource, regionCell, 0));
					GameBoardAnimationUpgrade upgradeAnimation = new GameBoardAnimationUpgrade
					{
						PieceType = nextType,
						Point = regionCell
					};
					AddAnimationToQueue(upgradeAnimation);
					m_souls.Remove(regionCell);
				}
			}
			List<List<CellPoint>> upgradedRegions = new List<List<CellPoint>>();
			while (upgradedCells.Count > 0)
			{
				CellPoint firstCell = upgradedCells[0];
				PieceType regionType = m_logicMatrix[firstCell.x, firstCell.y];
				List<CellPoint> region = FindRegionFilled(firstCell, regionType, m_logicMatrix, true);
				upgradedRegions.Add(region);
				foreach (CellPoint regionCell in region)
				{
					upgradedCells.Remove(regionCell);
				}
			}
			foreach (List<CellPoint> region in upgradedRegions)
			{
				if (region.Exists((CellPoint c) => c.Equals(dropPoint)))
				{
					targetCell = dropPoint.Value;
				}
				else
				{
					// dropPoint.Value throws if there is no drop point while upgraded regions
					// exist.
					targetCell = FindClosestCell(region, dropPoint.Value);
				}
				// An upgraded group of three or more is merged again at the drop point, or at the
				// cell closest to it, as an upgrade that raises no extra placement event.
				if (region.Count >= 3)
				{
					m_logicMatrix[targetCell.x, targetCell.y] = PieceType.Free;
					if (m_souls.Remove(targetCell))
					{
						Logger.LogError("Souls not supported for walking pieces");
					}
					PlacePieceAndCheckMatches(regionPiece.NextType, pieceDragSource, targetCell, true);
				}
			}
		}
		else if (list.Count >= 0 && isSaw)
		{
			CellPoint value = dropPoint.Value;
			PieceType pieceType = m_logicMatrix[value.x, value.y];
			Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(pieceType);
			if (pieceAsPiece.NextType == PieceType.None)
			{
				return;
			}
			PieceType nextType = pieceAsPiece.NextType;
			m_logicMatrix[value.x, value.y] = nextType;
			if (m_souls.Remove(value))
			{
				Logger.LogError("Souls not supported for walking pieces");
			}
			EventDispatcher.Instance.Raise(new PieceBuildedEvent(nextType, null, pieceDragSource, value, 0));
			GameBoardAnimationUpgrade animation = new GameBoardAnimationUpgrade
			{
				PieceType = nextType,
				Point = value
			};
			AddAnimationToQueue(animation);
			// Blocked walkers are checked again after the sawn cell is upgraded and get the same
			// next type as the sawn piece, not their own.
			list = cellsWithPieceWithBehaviour.Where(IsWalkingBlocked).ToList();
			if (list.Count > 0)
			{
				foreach (CellPoint item in list)
				{
					m_currentStepUpgradedPieces.Add(item);
					m_logicMatrix[item.x, item.y] = nextType;
					if (m_souls.Remove(item))
					{
						Logger.LogError("Souls not supported for walking pieces");
					}
					EventDispatcher.Instance.Raise(new PieceBuildedEvent(nextType, null, pieceDragSource, item, 0));
					GameBoardAnimationUpgrade blockedAnimation = new GameBoardAnimationUpgrade
					{
						PieceType = nextType,
						Point = item
					};
					AddAnimationToQueue(blockedAnimation);
				}
			}
			List<CellPoint> result = FindRegionFilled(value, nextType, m_logicMatrix, true);
			if (result.Count >= 3)
			{
				m_logicMatrix[value.x, value.y] = PieceType.Free;
				if (m_souls.Remove(value))
				{
					Logger.LogError("Souls not supported for walking pieces");
				}
				PlacePieceAndCheckMatches(nextType, pieceDragSource, value, true);
			}
		}
	}

	private void ProcessWalkingPiecesMove(CellPoint? dropPoint, PieceDragSource pieceDragSource)
	{
		if (pieceDragSource == PieceDragSource.OpenChest)
		{
			return;
		}
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Walking);
		// Cells are cloned so that the moves below, which edit the matrix, do not change the list
		// being walked.
		List<CellPoint> cellsToMove = cellsWithPieceWithBehaviour.Select((CellPoint item) => (CellPoint)item.Clone()).ToList();
		GameBoardAnimationWalk gameBoardAnimationWalk = new GameBoardAnimationWalk();
		bool flag = true;
		// Passes repeat until no piece can move; each piece moves at most once, because it leaves
		// the list, but a cell freed by one walker can let another move on a later pass. Bot modes
		// always choose the first free neighbour.
		while (flag)
		{
			flag = false;
			for (int num = cellsToMove.Count - 1; num >= 0; num--)
			{
				CellPoint cellPoint = cellsToMove[num];
				List<CellPoint> list = FindFreeCellsNearPoint(cellPoint, m_logicMatrix);
				if (list.Count != 0)
				{
					PieceType pieceType = m_logicMatrix[cellPoint.x, cellPoint.y];
					int num2 = RandomUtils.IntRange(0, list.Count);
					if (Bot.Instance.Mode != BotMode.None)
					{
						num2 = 0;
					}
					CellPoint cellPoint2 = list[num2];
					m_logicMatrix[cellPoint2.x, cellPoint2.y] = pieceType;
					m_logicMatrix[cellPoint.x, cellPoint.y] = PieceType.Free;
					m_souls.RenameKey(cellPoint, cellPoint2);
					cellsToMove.RemoveAt(num);
					gameBoardAnimationWalk.WalkDefs.Add(new WalkDef
					{
						PieceType = pieceType,
						From = cellPoint,
						To = cellPoint2
					});
					flag = true;
				}
			}
		}
		if (gameBoardAnimationWalk.WalkDefs.Count > 0)
		{
			// The walk animation carries this step's matches so the renderer can order walking
			// after merging.
			gameBoardAnimationWalk.Mathes = m_currentStepMatches;
			AddAnimationToQueue(gameBoardAnimationWalk);
		}
	}

	private void PlaceCommonPiece(PieceType pieceType, PieceDragSource pieceDragSource, CellPoint point)
	{
		if (pieceDragSource != PieceDragSource.OpenChest)
		{
			m_logicMatrix[point.x, point.y] = pieceType;
			// The soul keyed by the drag source moves to the board cell before matching so that
			// match bonuses can read it.
			m_souls.RenameKey(pieceDragSource, point);
			PlacePieceAndCheckMatches(pieceType, pieceDragSource, point);
		}
	}

	private bool TryToPlaceWalkingOrTeleportingPiece(PieceType pieceType, PieceDragSource pieceDragSource, CellPoint point)
	{
		if (PieceFactory.Instance.GetPieceAsPiece(pieceType).Behaviour == PieceBehaviour.Walking)
		{
			m_logicMatrix[point.x, point.y] = pieceType;
			m_souls.RenameKey(pieceDragSource, point);
			PieceSoul eventSoul = null;
			m_souls.TryGetValue(pieceDragSource, out eventSoul);
			EventDispatcher.Instance.Raise(new PieceBuildedEvent(pieceType, eventSoul, pieceDragSource, point, 0));
			GameBoardAnimationSpawn animation = new GameBoardAnimationSpawn
			{
				PieceType = pieceType,
				Point = point,
				Skin = m_droppedPiece.CurrentSkinIndex
			};
			AddAnimationToQueue(animation);
			return true;
		}
		return false;
	}

	private bool TryUseHelicopter(PieceType pieceType, CellPoint cellPoint, int tag)
	{
		if (pieceType == PieceType.Helicopter)
		{
			PieceType pieceType2 = m_logicMatrix[cellPoint.x, cellPoint.y];
			m_logicMatrix[cellPoint.x, cellPoint.y] = PieceType.Free;
			PieceSoul value;
			if (!m_souls.TryGetValue(cellPoint, out value))
			{
				value = new PieceSoul();
				m_souls.Add(cellPoint, value);
			}
			// The soul lifted by the helicopter is marked, and a new soul is made when the cell
			// had none, so the removed piece always goes out with a soul.
			value.IsMovedByJohn = true;
			EventDispatcher.Instance.Raise(new UpdateHelipadPieceEvent
			{
				pieceToSet = pieceType2,
				Tag = tag
			});
			EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent
			{
				Matrix = m_logicMatrix,
				ModifiersMatrix = m_modifiersMatrix,
				Souls = m_souls,
				PreserveQueue = true,
				PieceType = pieceType2,
				IsHelipadUsed = true
			});
			// The lifted piece's soul is rekeyed to Respawn because the respawn now holds that
			// piece.
			m_souls.RenameKey(cellPoint, PieceDragSource.Respawn);
			GameBoardAnimationUseHelicopter animation = new GameBoardAnimationUseHelicopter
			{
				Point = cellPoint,
				PieceType = pieceType2,
				Soul = value,
				RegionTag = tag
			};
			AddAnimationToQueue(animation);
			return true;
		}
		return false;
	}

	private bool TryUseCrystal(PieceType pieceToPlace, PieceDragSource pieceDragSource, CellPoint point)
	{
		if (pieceToPlace == PieceType.Crystal)
		{
			// The crystal turns into the neighbour type that gives the best result, so a plain
			// drop never happens for it.
			PieceType pieceType = FindBestMatchForCrystal(point, m_logicMatrix, m_souls);
			m_logicMatrix[point.x, point.y] = pieceType;
			if (pieceType != PieceType.Free)
			{
				PlacePieceAndCheckMatches(pieceType, pieceDragSource, point, true);
				GameBoardAnimationUseCrystal animation = new GameBoardAnimationUseCrystal
				{
					Point = point
				};
				AddAnimationToQueue(animation);
			}
			return true;
		}
		return false;
	}

	private bool TryUseSaw(PieceType pieceToPlace, PieceDragSource pieceDragSource, CellPoint p)
	{
		if (pieceToPlace == PieceType.Saw)
		{
			bool flag = m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar);
			if (flag)
			{
				GameBoardAnimationSaw animation = new GameBoardAnimationSaw
				{
					Point = p,
					Mode = GameBoardAnimationSawMode.Fog
				};
				AddAnimationToQueue(animation);
			}
			else
			{
				List<BonusDef> list = null;
				PieceSoul soul;
				m_souls.TryGetValue(p, out soul);
				PieceType pieceType = m_logicMatrix[p.x, p.y];
				Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(pieceType);
				bool flag2 = false;
				// A saw on an upgradable walking piece only animates; the upgrade is done by the
				// walking-block pass. An upgradable teleporter is upgraded in place. Anything else
				// is removed, and cargo souls pay out their bonus.
				if (pieceAsPiece.Behaviour != PieceBehaviour.Walking || pieceAsPiece.NextType == PieceType.None)
				{
					if (pieceAsPiece.Behaviour == PieceBehaviour.Teleporting && pieceAsPiece.NextType != PieceType.None)
					{
						flag2 = true;
						PlacePieceAndCheckMatches(pieceAsPiece.NextType, pieceDragSource, p);
					}
					else
					{
						list = GetBonusForSoul(p);
						if (list != null)
						{
							m_currentStepBonuses.AddRange(list);
						}
						m_logicMatrix[p.x, p.y] = PieceType.Free;
						m_souls.Remove(p);
					}
				}
				GameBoardAnimationSaw animation2 = new GameBoardAnimationSaw
				{
					Point = p,
					Mode = ((!flag2) ? GameBoardAnimationSawMode.Default : GameBoardAnimationSawMode.Upgrade),
					Soul = soul,
					Bonuses = list
				};
				AddAnimationToQueue(animation2);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the neighbour type whose chain gives the highest final piece score; ties go to the one
	/// that consumed more pieces. The result is Free when no neighbour matches. Null inputs fall
	/// back to board clones.
	/// </summary>
	public PieceType FindBestMatchForCrystal(CellPoint p, PieceType[,] logicMatrix = null, Dictionary<object, PieceSoul> soulsDict = null)
	{
		PieceType[,] pieceTypes = logicMatrix ?? m_gameBoard.GetLogicMatrixClone();
		Dictionary<object, PieceSoul> dictionary = soulsDict ?? m_gameBoard.GetSoulsDictionaryClone();
		PieceType pieceType = PieceType.Free;
		int num = 0;
		int num2 = 0;
		HashSet<PieceType> neighborsTypes = GetNeighborsTypes(p, true, pieceTypes);
		foreach (PieceType neighbor in neighborsTypes)
		{
			List<MatchStepDef> stepsList;
			List<CellPoint> listOfMatchedPieces;
			PieceType resultPieceType;
			PieceType[,] resultMatrix;
			Dictionary<object, PieceSoul> resultSouls;
			int score;
			bool flag = FindMatches(true, pieceTypes, dictionary, p, neighbor, out resultMatrix, out resultSouls, out listOfMatchedPieces, out resultPieceType, out stepsList, out score);
			if (flag)
			{
				Piece component = PieceFactory.Instance.GetPiece(resultPieceType).GetComponent<Piece>();
				if (component.Score > num || listOfMatchedPieces.Count > num2 && component.Score >= num)
				{
					num = component.Score;
					num2 = listOfMatchedPieces.Count;
					pieceType = neighbor;
				}
			}
		}
		return pieceType;
	}

	/// <summary>
	/// Runs the chain of merges from dropPoint on clones. Each pass needs at least 2 same-type
	/// neighbours (3 including the drop) and turns the drop cell into NextType, then checks again
	/// with the new type. The chain stops at a type with no NextType, or at a walking or
	/// teleporting piece. testMode leaves this step's bonuses untouched.
	/// </summary>
	public bool FindMatches(bool testMode, PieceType[,] currentMatrix, Dictionary<object, PieceSoul> currentSouls, CellPoint dropPoint, PieceType droppedPieceType, out PieceType[,] resultMatrix, out Dictionary<object, PieceSoul> resultSouls, out List<CellPoint> listOfMatchedPieces, out PieceType resultPieceType, out List<MatchStepDef> stepsList, out int score)
	{
		resultMatrix = (PieceType[,])currentMatrix.Clone();
		resultSouls = currentSouls.Clone();
		listOfMatchedPieces = new List<CellPoint>();
		resultPieceType = droppedPieceType;
		stepsList = new List<MatchStepDef>();
		bool result = false;
		bool flag2 = false;
		do
		{
			Piece component = PieceFactory.Instance.GetPiece(resultPieceType).GetComponent<Piece>();
			if (component.NextType == PieceType.None)
			{
				break;
			}
			if (component.Behaviour == PieceBehaviour.Walking || component.Behaviour == PieceBehaviour.Teleporting)
			{
				break;
			}
			List<CellPoint> list = FindRegionFilled(dropPoint, resultPieceType, resultMatrix, false);
			flag2 = (list.Count >= 2);
			if (flag2)
			{
				result = true;

				MatchStepDef matchStepDef = new MatchStepDef();
				matchStepDef.matchedPieces = new Dictionary<CellPoint, PieceSoul>();
				foreach (CellPoint item in list)
				{
					PieceSoul value;
					resultSouls.TryGetValue(item, out value);
					matchStepDef.matchedPieces.Add(item, value);
				}
				matchStepDef.matchPoint = dropPoint;
				matchStepDef.newPiece = component.NextType;
				resultSouls.TryGetValue(dropPoint, out matchStepDef.droppedPieceSoul);
				matchStepDef.droppedPiece = resultPieceType;

				matchStepDef.spawnedBonuses = GetBonusesForMatch(matchStepDef);
				stepsList.Add(matchStepDef);
				if (!testMode)
				{
					m_currentStepBonuses.AddRange(matchStepDef.spawnedBonuses);
				}
				resultPieceType = component.NextType;
				listOfMatchedPieces.AddRange(list);
				// Matched cells become Free and lose their souls. The drop cell keeps the upgraded
				// type and its soul is dropped.
				resultMatrix[dropPoint.x, dropPoint.y] = resultPieceType;
				resultSouls.Remove(dropPoint);
				foreach (CellPoint item2 in list)
				{
					resultMatrix[item2.x, item2.y] = PieceType.Free;
					resultSouls.Remove(item2);
				}
			}
		}
		while (flag2);
		if (!result)
		{
			resultPieceType = PieceType.Free;
			score = 0;
		}
		else
		{
			int num = 0;
			for (int i = 0; i < stepsList.Count; i++)
			{
				MatchStepDef matchStepDef2 = stepsList[i];
				// Step score is Score plus Score/3 for each piece beyond 3, multiplied by 1 + 0.2
				// × step index and rounded to tens. Example: Score 30, 4 matched plus the drop,
				// second step: (30 + 20) × 1.2 = 60.
				float num2 = 1f + (float)i * 0.2f;
				Piece component2 = PieceFactory.Instance.GetPiece(matchStepDef2.newPiece).GetComponent<Piece>();
				float num3 = component2.Score;
				float num4 = num3;
				float num5 = num3 / 3f * (float)(matchStepDef2.matchedPieces.Count + 1 - 3);
				num4 += num5;
				num4 *= num2;
				int num6 = (int)Math.Round((double)(num4 / 10f)) * 10;
				num += num6;
				matchStepDef2.EarnedScore = num6;
				if (num5 > 0.1f)
				{
					matchStepDef2.IsSuperMatch = true;
				}
				if (num2 > 1.01f)
				{
					matchStepDef2.IsKomboMatch = true;
				}
			}
			// A chain at least as long as the smallest super-match count adds super-match rewards
			// to the last step.
			bool flag3 = stepsList.Count >= GameData.Instanse.SuperMatchBonuses[0].MatchCount;
			if (flag3)
			{
				stepsList[stepsList.Count - 1].spawnedBonuses.AddRange(GetBonusesForSuperMatch(stepsList.Count));
			}
			score = num;
		}
		return result;
	}

	private List<BonusDef> GetBonusForSoul(CellPoint p)
	{
		PieceSoul soul;
		if (m_souls.TryGetValue(p, out soul))
		{
			return GetBonusForSoul(soul);
		}
		return null;
	}

	private List<BonusDef> GetBonusForSoul(PieceSoul soul)
	{
		if (soul == null)
		{
			return null;
		}
		List<BonusDef> list = null;
		// The exact type is compared, so souls that only derive from PieceWithCargoSoul give no
		// bonus.
		if (soul.GetType() == typeof(PieceWithCargoSoul))
		{
			list = new List<BonusDef>();
			PieceWithCargoSoul pieceWithCargoSoul = (PieceWithCargoSoul)soul;
			list.Add(new BonusDef
			{
				CurrencyType = pieceWithCargoSoul.Price.Currency,
				Amount = (int)pieceWithCargoSoul.Price.Amount,
				Virtual = true,
				Cargo = true
			});
		}
		return list;
	}

	private List<BonusDef> GetBonusesForMatch(MatchStepDef def)
	{
		List<BonusDef> list = new List<BonusDef>();
		bool flag = false;
		foreach (KeyValuePair<CellPoint, PieceSoul> matchedPiece in def.matchedPieces)
		{
			if (matchedPiece.Value != null)
			{
				List<BonusDef> bonusForSoul = GetBonusForSoul(matchedPiece.Value);
				if (bonusForSoul != null)
				{
					list.AddRange(bonusForSoul);
					flag = true;
				}
			}
		}
		if (def.droppedPieceSoul != null)
		{
			List<BonusDef> bonusForSoul2 = GetBonusForSoul(def.droppedPieceSoul);
			if (bonusForSoul2 != null)
			{
				list.AddRange(bonusForSoul2);
				flag = true;
			}
		}
		// Cargo bonuses replace the usual bonuses: a match with any cargo soul gives no piece
		// bonus and no combo coins.
		if (!flag)
		{
			List<BonusDef> bonusesForMatch = PieceFactory.Instance.GetPiece(def.newPiece).GetComponent<Piece>().GetBonusesForMatch();
			if (bonusesForMatch != null)
			{
				list.AddRange(bonusesForMatch);
			}
			// Combo coins are ComboMatchBonus for each piece beyond 3. Example: 5 pieces and a
			// bonus of 10 give 20.
			ObscuredInt obscuredInt = (int)Math.Round((double)((float)GameData.Instanse.ComboMatchBonus * (float)(def.matchedPieces.Count + 1 - 3)));
			if ((int)obscuredInt > 0)
			{
				list.Add(new BonusDef
				{
					CurrencyType = CurrencyType.Coin,
					Amount = (int)obscuredInt
				});
			}
		}
		return list;
	}

	private List<BonusDef> GetBonusesForSuperMatch(int count)
	{
		List<BonusDef> list = new List<BonusDef>();
		// This takes the last entry whose MatchCount fits, which is the largest tier only if the
		// list is sorted by MatchCount in rising order.
		List<Price> rewards = GameData.Instanse.SuperMatchBonuses.FindLast((MatchBonusData data) => data.MatchCount <= count).Rewards;
		foreach (Price item in rewards)
		{
			list.Add(new BonusDef
			{
				CurrencyType = item.Currency,
				Amount = (int)item.Amount
			});
		}
		return list;
	}

	private void PlacePieceAndCheckMatches(PieceType droppedPieceType, PieceDragSource pieceDragSource, CellPoint dropPoint, bool upgradeMode = false)
	{
		List<MatchStepDef> stepsList;
		List<CellPoint> listOfMatchedPieces;
		PieceType resultPieceType;
		int score;
		if (!upgradeMode)
		{
			PieceSoul eventSoul;
			m_souls.TryGetValue(dropPoint, out eventSoul);
			EventDispatcher.Instance.Raise(new PieceBuildedEvent(droppedPieceType, eventSoul, pieceDragSource, dropPoint, 0));
		}
		// The out arguments replace m_logicMatrix and m_souls with the resolved clones.
		bool num = FindMatches(false, m_logicMatrix, m_souls, dropPoint, droppedPieceType, out m_logicMatrix, out m_souls, out listOfMatchedPieces, out resultPieceType, out stepsList, out score);
		if (num)
		{
			m_currentStepMatches.AddRange(stepsList);
			EventDispatcher.Instance.Raise(new ScoreEarnedEvent
			{
				amount = score
			});
			GameBoardAnimationMatch animation = new GameBoardAnimationMatch
			{
				ListOfMatchSteps = stepsList,
				AllowLevitation = false
			};
			if (m_matchAnimations == null)
			{
				m_matchAnimations = new List<GameBoardAnimationMatch>();
			}
			m_matchAnimations.Add(animation);
			AddAnimationToQueue(animation);
		}
		else
		{
			m_souls.TryGetValue(dropPoint, out PieceSoul Soul);

			GameBoardAnimation animation2 = new GameBoardAnimationSpawn
			{
				PieceType = droppedPieceType,
				Point = dropPoint,
				Skin = m_droppedPiece.CurrentSkinIndex,
				Soul = Soul,
			};
			AddAnimationToQueue(animation2);
		}
	}

	private bool IsCellExists(CellPoint p)
	{
		// Under NUnit the board is taken as 6×6, because scene settings are not available.
		int num = 6;
		int num2 = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			num = m_gameBoardSettings.FieldWidth;
			num2 = m_gameBoardSettings.FieldHeight;
		}
		return p.x >= 0 && p.y >= 0 && p.x < num && p.y < num2;
	}

	private HashSet<PieceType> GetNeighborsTypes(CellPoint p, bool skipWallAndFree, PieceType[,] matrix)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		HashSet<PieceType> hashSet = new HashSet<PieceType>();
		CellPoint[] array = new CellPoint[4]
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		foreach (CellPoint cellPoint in array)
		{
			if (IsCellExists(cellPoint))
			{
				PieceType pieceType = pieceTypes[cellPoint.x, cellPoint.y];
				if (skipWallAndFree && (pieceType == PieceType.Free || pieceType == PieceType.Wall))
				{
					continue;
				}
				hashSet.Add(pieceType);
			}
		}
		return hashSet;
	}

	private List<CellPoint> FindRegionFilled(CellPoint p, PieceType pieceType, PieceType[,] matrix, bool includeTargetPoint, bool considerFog = false)
	{
		// The flood fill marks cells as it goes, so it works on a copy to leave the caller's
		// matrix as it was.
		PieceType[,] pieceTypes = (PieceType[,])matrix.Clone();
		List<CellPoint> list = new List<CellPoint>();
		if (considerFog && m_modifiersMatrix != null)
		{
			for (int i = 0; i < m_modifiersMatrix.GetLength(0); i++)
			{
				for (int j = 0; j < m_modifiersMatrix.GetLength(1); j++)
				{
					CellModifierType cellModifierType = m_modifiersMatrix[i, j];
					if (cellModifierType.Has(CellModifierType.FogOfWar))
					{
						pieceTypes[i, j] = PieceType.None;
					}
				}
			}
		}
		// The start cell is always included whatever its type, so a drop cell holding a different
		// type can still seed the region.
		FindRegionCell(p.x, p.y, pieceType, pieceTypes, list, true);
		if (!includeTargetPoint)
		{
			CellPoint cellPoint = list.Find((CellPoint c) => c.Equals(p));
			list.Remove(cellPoint);
		}
		return list;
	}

	private void FindRegionCell(int x, int y, PieceType pieceType, PieceType[,] tempMatrix, List<CellPoint> region, bool isFirst = false)
	{
		int num = 6;
		int num2 = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			num = m_gameBoardSettings.FieldWidth;
			num2 = m_gameBoardSettings.FieldHeight;
		}
		if (x >= 0 && x <= num - 1 && y >= 0 && y <= num2 - 1 && (isFirst || tempMatrix[x, y] == pieceType))
		{
			tempMatrix[x, y] = PieceType.Marker;
			region.Add(new CellPoint(x, y));
			FindRegionCell(x - 1, y, pieceType, tempMatrix, region);
			FindRegionCell(x + 1, y, pieceType, tempMatrix, region);
			FindRegionCell(x, y - 1, pieceType, tempMatrix, region);
			FindRegionCell(x, y + 1, pieceType, tempMatrix, region);
		}
	}

	public List<CellPoint> FindFreeCellsNearPoint(CellPoint p, PieceType[,] matrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> list = new List<CellPoint>();
		CellPoint[] array = new CellPoint[4]
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		foreach (CellPoint cellPoint in array)
		{
			if (IsCellExists(cellPoint))
			{
				PieceType pieceType = pieceTypes[cellPoint.x, cellPoint.y];
				if (pieceType == PieceType.Free)
				{
					list.Add(cellPoint);
				}
			}
		}
		return list;
	}

	public bool IsCanMatchUsingCrystalAtPoint(CellPoint p, PieceType[,] matrix = null, CellModifierType[,] modifiersMatrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		// Answers are cached by point only until the cache is cleared at the end of Step; the
		// matrix that is passed in is not part of the key.
		if (m_crystalPointsCache.TryGetValue(p, out bool value))
		{
			return value;
		}
		HashSet<PieceType> neighborsTypes = GetNeighborsTypes(p, true, matrix);
		foreach (PieceType item in neighborsTypes)
		{
			Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(item);
			if (pieceAsPiece.NextType == PieceType.None || pieceAsPiece.Behaviour == PieceBehaviour.Walking || pieceAsPiece.Behaviour == PieceBehaviour.Teleporting)
			{
				continue;
			}
			List<CellPoint> list = FindRegionFilled(p, item, pieceTypes, false);
			if (list.Count >= 2)
			{
				m_crystalPointsCache.Add(p, true);
				return true;
			}
		}
		m_crystalPointsCache.Add(p, false);
		return false;
	}

	public List<CellPoint> GetCellsNearPoint(CellPoint p)
	{
		List<CellPoint> list = new List<CellPoint>
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (!IsCellExists(list[num]))
			{
				list.RemoveAt(num);
			}
		}
		return list;
	}

	public List<CellPoint> FindAllCellWithObjectOfType(PieceType pieceType, PieceType[,] matrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> list = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				PieceType pieceType2 = pieceTypes[i, j];
				if (pieceType2 == pieceType)
				{
					list.Add(new CellPoint(i, j));
				}
			}
		}
		return list;
	}

	private List<CellPoint> GetCellsWithPieceWithBehaviour(PieceBehaviour behaviour)
	{
		List<CellPoint> list = new List<CellPoint>();
		for (int i = 0; i < m_logicMatrix.GetLength(0); i++)
		{
			for (int j = 0; j < m_logicMatrix.GetLength(1); j++)
			{
				PieceType pieceType = m_logicMatrix[i, j];
				if (pieceType == PieceType.None)
				{
					continue;
				}
				Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(pieceType);
				if (pieceAsPiece.Behaviour == behaviour)
				{
					list.Add(new CellPoint(i, j));
				}
			}
		}
		return list;
	}

	public List<CellPoint> FindAllCellsWithType(PieceType type)
	{
		PieceType[,] pieceTypes = m_logicMatrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> list = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				PieceType pieceType = pieceTypes[i, j];
				if (pieceType == type)
				{
					list.Add(new CellPoint(i, j));
				}
			}
		}
		return list;
	}

	private bool IsFreeCellsOnBoard()
	{
		return IsAnyPieceWithTypeOnBoard(PieceType.Free);
	}

	private bool IsAnyPieceWithTypeOnBoard(PieceType type)
	{
		PieceType[,] array = m_logicMatrix;
		int length = array.GetLength(0);
		int length2 = array.GetLength(1);
		for (int i = 0; i < length; i++)
		{
			for (int j = 0; j < length2; j++)
			{
				PieceType pieceType = array[i, j];
				if (pieceType == type)
				{
					return true;
				}
			}
		}
		return false;
	}

	private CellPoint FindClosestCell(List<CellPoint> cellsToSearch, CellPoint targetCell)
	{
		// An empty list gives CellPoint.Zero. On equal distances the first cell in the list wins.
		CellPoint result = CellPoint.Zero;
		float num = 1E+08f;
		foreach (CellPoint item in cellsToSearch)
		{
			float num2 = (float)((item.x - targetCell.x) * (item.x - targetCell.x) + (item.y - targetCell.y) * (item.y - targetCell.y));
			if (num > num2)
			{
				num = num2;
				result = item;
			}
		}
		return result;
	}

	private bool IsWalkingBlocked(CellPoint p)
	{
		PieceType[,] array = (PieceType[,])m_logicMatrix.Clone();
		int num = 6;
		int num2 = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			num = m_gameBoardSettings.FieldWidth;
			num2 = m_gameBoardSettings.FieldHeight;
		}
		bool flag = true;
		array[p.x, p.y] = PieceType.Marker;
		// The marker spreads through neighbouring walking pieces until nothing new is marked. Any
		// free or teleporting cell next to the marked group means the group can still move.
		while (flag)
		{
			flag = false;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					if (array[i, j] != PieceType.Marker)
					{
						continue;
					}
					if (i > 0)
					{
						PieceType pieceType = array[i - 1, j];
						PieceBehaviour behaviour = PieceFactory.Instance.GetPieceAsPiece(pieceType).Behaviour;
						if (pieceType == PieceType.Free || behaviour == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (behaviour == PieceBehaviour.Walking)
						{
							array[i - 1, j] = PieceType.Marker;
							flag = true;
						}
					}
					if (j > 0)
					{
						PieceType pieceType2 = array[i, j - 1];
						PieceBehaviour behaviour2 = PieceFactory.Instance.GetPieceAsPiece(pieceType2).Behaviour;
						if (pieceType2 == PieceType.Free || behaviour2 == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (behaviour2 == PieceBehaviour.Walking)
						{
							array[i, j - 1] = PieceType.Marker;
							flag = true;
						}
					}
					if (i < num - 1)
					{
						PieceType pieceType3 = array[i + 1, j];
						PieceBehaviour behaviour3 = PieceFactory.Instance.GetPieceAsPiece(pieceType3).Behaviour;
						if (pieceType3 == PieceType.Free || behaviour3 == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (behaviour3 == PieceBehaviour.Walking)
						{
							array[i + 1, j] = PieceType.Marker;
							flag = true;
						}
					}
					if (j >= num2 - 1)
					{
						continue;
					}
					PieceType pieceType4 = array[i, j + 1];
					PieceBehaviour behaviour4 = PieceFactory.Instance.GetPieceAsPiece(pieceType4).Behaviour;
					if (pieceType4 == PieceType.Free || behaviour4 == PieceBehaviour.Teleporting)
					{
						return false;
					}
					if (behaviour4 == PieceBehaviour.Walking)
					{
						array[i, j + 1] = PieceType.Marker;
						flag = true;
					}
				}
			}
		}
		return true;
	}

	public bool IsPlayerCanUseSaw(PieceType[,] matrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		CellModifierType[,] modifiersMatrix2 = modifiersMatrix ?? m_gameBoard.GetModifiersMatrixClone();
		Dictionary<object, PieceSoul> souls2 = souls ?? m_gameBoard.GetSoulsDictionaryClone();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (IsCanUseSawAtCell(new CellPoint(i, j), pieceTypes, modifiersMatrix2, souls2))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsPlayerCanUseCrystal(PieceType[,] matrix, CellModifierType[,] modifiersMatrix)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		CellModifierType[,] modifiersMatrix2 = modifiersMatrix ?? m_gameBoard.GetModifiersMatrixClone();
		List<CellPoint> list = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (modifiersMatrix2[i, j].Has(CellModifierType.FogOfWar))
				{
					continue;
				}
				PieceType pieceType = pieceTypes[i, j];
				if (pieceType == PieceType.Free)
				{
					list.Add(new CellPoint(i, j));
				}
			}
		}
		foreach (CellPoint item in list)
		{
			bool flag = IsCanMatchUsingCrystalAtPoint(item, pieceTypes, modifiersMatrix2);
			if (flag)
			{
				return true;
			}
		}
		return false;
	}

	public static string GetStringMatrix<T>(T[,] matrix, string title = "")
	{
		T[,] array = matrix;
		StringBuilder stringBuilder = new StringBuilder();
		// A title adds its own separator and heading line. Rows are written from the top y down,
		// so the output looks like the board on screen.
		if (title != string.Empty)
		{
			stringBuilder.Append("==================\n");
			stringBuilder.Append(title);
			stringBuilder.Append("\n");
		}
		stringBuilder.Append("==================");
		for (int num = array.GetLength(1) - 1; num >= 0; num--)
		{
			stringBuilder.Append("\n");
			for (int i = 0; i < array.GetLength(0); i++)
			{
				T val = array[i, num];
				string text = PieceTypeUtils.RestoreAbbreviationFromPieceName(val.ToString()).PadRight(3);
				stringBuilder.Append(text);
			}
		}
		stringBuilder.Append("\n");
		stringBuilder.Append("==================");
		return stringBuilder.ToString();
	}

	public static void PrintLogicMatrix(PieceType[,] matrix, string title = "")
	{
		Logger.Log(GetStringMatrix(matrix, title));
	}

	public static void PrintLogicModMatrix(CellModifierType[,] matrix, string title = "")
	{
		Logger.Log(GetStringMatrix(matrix, title));
	}

	public static bool IsCanUseSawAtCell(CellPoint p, PieceType[,] matrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
	{
		bool result = true;
		// A fogged cell can always be sawn, since the saw clears the fog. Walls, free cells,
		// saw-resistant pieces and exact cargo souls cannot.
		bool flag = modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar);
		if (flag)
		{
			return true;
		}
		PieceType pieceType = matrix[p.x, p.y];
		if (pieceType == PieceType.Wall || pieceType == PieceType.Free)
		{
			result = false;
		}
		else
		{
			Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(matrix[p.x, p.y]);
			if (pieceAsPiece.SawResist)
			{
				result = false;
			}
			else
			{
				PieceSoul value;
				if (souls.TryGetValue(p, out value))
				{
					Type type = value.GetType();
					if (type == typeof(PieceWithCargoSoul))
					{
						result = false;
					}
				}
			}
		}
		return result;
	}
}
