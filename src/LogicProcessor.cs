/*
 * Resolves one move on a grid board in which three or more connected pieces of one type merge into
 * the next type, possibly in chains. Step copies the caller's piece-type matrix, cell-modifier
 * matrix and soul dictionary, and applies the drop as a crystal, saw, helicopter, walking piece or
 * common piece. It then runs board-wide passes for blocked walkers, teleporters, fog, levitation,
 * walker movement and growing chests, and finally writes the copies back through the ref
 * parameters. All of these passes share the per-step fields and go through FindMatches and a flood
 * fill. Animations are only queued while the step runs and play at its end. The public queries at
 * the bottom tell callers whether a crystal or saw could do anything on a given board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Automator;
using CodeStage.AntiCheat.ObscuredTypes;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Relies on GameBoardSettings, GameBoard and GameBoardRenderer components on the same GameObject.
/// Init, called from Start, must have run before Step or before any query that falls back to the
/// board's own matrices.
/// </summary>
public class LogicProcessor : MonoBehaviour
{
	private const int PIECE_COUNT_FOR_MATCH = 3;

	private GameBoardSettings m_gameBoardSettings;

	private GameBoard m_gameBoard;

	private GameBoardRenderer m_gameBoardRenderer;

	/// <summary>
	/// Working copy of the board for the current Step. PlacePieceAndCheckMatches replaces this
	/// array with the matrix that FindMatches returns, so references to an older array go stale.
	/// </summary>
	private PieceType[,] m_logicMatrix;
	/// <summary>
	/// Souls are keyed by either a CellPoint or a PieceDragSource. RenameKey moves a soul between a
	/// drag-source key and a cell key as a piece leaves a region, lands on the board or is lifted
	/// off it.
	/// </summary>
	private Dictionary<object, PieceSoul> m_souls;
	/// <summary>
	/// Kept so that spawn animations can use the dragged piece's skin index.
	/// </summary>
	private Piece m_droppedPiece;
	/// <summary>
	/// Looked up by drag-source key at the start of Step, before placement moves the soul onto a
	/// cell. It is reported in MoveMadeEvent.
	/// </summary>
	private PieceSoul m_droppedPieceSoul;
	/// <summary>
	/// Flags for the step in progress. Step resets them from m_defaultStepFlags, and flags added
	/// during the step, such as SkipSpawnNewPieceInRespawn, last only until the next Step.
	/// </summary>
	private StepFlags m_stepFlags;
	private StepFlags m_defaultStepFlags;

	private CellModifierType[,] m_modifiersMatrix;

	/// <summary>
	/// Crystal answers are keyed by point alone, whatever matrix was passed in. They hold only
	/// until Step clears the cache after it has changed the board.
	/// </summary>
	private readonly Dictionary<CellPoint, bool> m_crystalPointsCache = new Dictionary<CellPoint, bool>();

	/// <summary>
	/// Every match step of this move, in the order it was found. These steps drive levitation, fog
	/// clearing, chest growth and build events.
	/// </summary>
	private List<MatchStepDef> m_currentStepMatches;
	/// <summary>
	/// Cells that blocked-walker upgrades changed this step. Fog around them is cleared as if they
	/// had matched.
	/// </summary>
	private List<CellPoint> m_currentStepUpgradedPieces;
	/// <summary>
	/// Null until the first match animation of the step, so that the levitation code can tell
	/// whether any match animation was queued.
	/// </summary>
	private List<GameBoardAnimationMatch> m_matchAnimations;
	/// <summary>
	/// Every bonus earned this step. It is sent in one BonusesDroppedEvent after the matches and
	/// chests are processed.
	/// </summary>
	private List<BonusDef> m_currentStepBonuses;

	public StepFlags DefaultStepFlags
	{
		get
		{
			return m_defaultStepFlags;
		}
	}

	/// <summary>
	/// Adds the flag to both sets, so it affects the step already in progress and every later Step,
	/// because Step starts from the defaults.
	/// </summary>
	public void AddPermanentStepFlag(StepFlags flag)
	{
		m_defaultStepFlags = m_defaultStepFlags.Add(flag);
		m_stepFlags = m_stepFlags.Add(flag);
	}

	/// <summary>
	/// Removes the flag from both sets, mirroring AddPermanentStepFlag.
	/// </summary>
	public void RemovePermanentStepFlag(StepFlags flag)
	{
		m_defaultStepFlags = m_defaultStepFlags.Remove(flag);
		m_stepFlags = m_stepFlags.Remove(flag);
	}

	private void Start()
	{
		Init();
	}

	/// <summary>
	/// Skipped under NUnit, so logic tests run without a renderer. The renderer is always called
	/// with true here.
	/// </summary>
	private void AnimateAll(bool allowFastForward)
	{
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			m_gameBoardRenderer.AnimateAll(true);
		}
	}

	/// <summary>
	/// Only queues the animation. Nothing plays until Step calls AnimateAll after all logic is
	/// done.
	/// </summary>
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

	/// <summary>
	/// Works on copies of the three board structures and hands them back only at the end, so the
	/// caller's data is untouched if this method throws midway. The order is: placement, blocked
	/// walkers, teleporters, fog, levitation choice, build events, walker moves, chests,
	/// source-region events, region toggling, animation, write-back, and then MoveMadeEvent. The
	/// passes depend on this order, because each one reads the matches and the matrix left by the
	/// ones before it.
	/// </summary>
	public void Step(PieceDragSourceDef pieceDragSourceDef, Piece piece, CellPoint? point, ref PieceType[,] logicMatrix, ref CellModifierType[,] modifiersMatrix, ref Dictionary<object, PieceSoul> souls, out bool isLevitation)
	{
		Logger.Log(string.Format("Logic processor: Step\npieceDragSource: {0}-{3}, PieceType: {1}, point: {2}", pieceDragSourceDef.Id, piece.CurrentType, point.HasValue ? point.ToString() : "null", pieceDragSourceDef.Tag));
		PieceType currentType = piece.CurrentType;
		// Starts from the permanent flags, so that flags added during the previous step do not
		// carry over.
		m_stepFlags = m_defaultStepFlags;
		m_matchAnimations = null;
		m_logicMatrix = (PieceType[,])logicMatrix.Clone();
		m_modifiersMatrix = (CellModifierType[,])modifiersMatrix.Clone();
		// Souls are cloned through an extension method, so the dictionary that is later written
		// back is separate from the caller's.
		m_souls = souls.Clone();
		m_droppedPiece = piece;
		// This lookup must come before placement, because PlaceCommonPiece and the walking
		// placement rename this key to the drop cell.
		m_souls.TryGetValue(pieceDragSourceDef.Id, out m_droppedPieceSoul);
		m_currentStepMatches = new List<MatchStepDef>();
		m_currentStepUpgradedPieces = new List<CellPoint>();
		m_currentStepBonuses = new List<BonusDef>();
		if (point.HasValue)
		{
			CellPoint dropPoint = point.Value;
			// Short-circuit order decides which handler owns the drop, and the first one that
			// returns true stops the rest. The walking handler only claims pieces with Walking
			// behaviour, so teleporting pieces fall through to PlaceCommonPiece.
			if (!(TryUseCrystal(currentType, pieceDragSourceDef.Id, dropPoint) || TryUseSaw(currentType, pieceDragSourceDef.Id, dropPoint) || TryUseHelicopter(currentType, dropPoint, pieceDragSourceDef.Tag) || TryToPlaceWalkingOrTeleportingPiece(currentType, pieceDragSourceDef.Id, dropPoint)))
			{
				PlaceCommonPiece(currentType, pieceDragSourceDef.Id, dropPoint);
			}
		}
		// These passes run after placement, so they see the new piece and the matches it caused.
		// The fog pass must follow both, because it clears around m_currentStepMatches and
		// m_currentStepUpgradedPieces.
		ProcessWalkingPiecesBlock(point, pieceDragSourceDef.Id, currentType == PieceType.Saw);
		ProcessTeleportingPieces(pieceDragSourceDef.Id);
		ProcessFogOfWar(point.Value, pieceDragSourceDef.Id, currentType == PieceType.Saw);
		isLevitation = false;
		bool startsLevitation = false;
		bool winsOnNextMove = false;
		if (m_currentStepMatches.Count > 0)
		{
			// By default the last match step decides levitation. This is the final piece of the
			// chain when every step shares one point.
			int levitationStepIndex = m_currentStepMatches.Count - 1;
			if (!m_stepFlags.Has(StepFlags.SkipLevitation))
			{
				bool useLastMatchStep = true;
				if (m_currentStepMatches.Count > 1)
				{
					// Matches happened at more than one point, for example a blocked-walker region
					// merged at one cell and the dropped piece chained at another, so each point's
					// final piece is checked instead of only the last step.
					if (m_currentStepMatches.Select((MatchStepDef e) => e.matchPoint).Distinct().Count() > 1)
					{
						useLastMatchStep = false;
						// Keeps the last new piece per match point, ordered by that last
						// occurrence. For example, steps (p1,X), (p1,Y), (p2,Z) give [(p1,Y),
						// (p2,Z)].
						List<KeyValuePair<CellPoint, PieceType>> finalPieces = new List<KeyValuePair<CellPoint, PieceType>>();
						foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
						{
							CellPoint matchPoint = currentStepMatch.matchPoint;
							KeyValuePair<CellPoint, PieceType> existingEntry = finalPieces.FirstOrDefault((KeyValuePair<CellPoint, PieceType> e) => e.Key.Equals(matchPoint));
							KeyValuePair<CellPoint, PieceType> latestEntry = new KeyValuePair<CellPoint, PieceType>(matchPoint, currentStepMatch.newPiece);
							// FirstOrDefault returns the default pair when no entry exists, so a
							// default comparison means the point has not been seen yet.
							if (!existingEntry.Equals(default(KeyValuePair<CellPoint, PieceType>)))
							{
								finalPieces.Remove(existingEntry);
							}
							finalPieces.Add(latestEntry);
						}
						foreach (KeyValuePair<CellPoint, PieceType> match in finalPieces)
						{
							// The first final piece that levitates wins. Its step index is the
							// first step matching both its point and its type.
							startsLevitation = PieceFactory.Instance.GetPieceAsPiece(match.Value).Levitation;
							if (startsLevitation)
							{
								KeyValuePair<CellPoint, PieceType> levitationMatch = match;
								levitationStepIndex = m_currentStepMatches.IndexOf(m_currentStepMatches.First((MatchStepDef e) => e.matchPoint.Equals(levitationMatch.Key) && e.newPiece == levitationMatch.Value));
								break;
							}
						}
					}
				}
				if (useLastMatchStep)
				{
					startsLevitation = PieceFactory.Instance.GetPieceAsPiece(m_currentStepMatches[levitationStepIndex].newPiece).Levitation;
				}
			}
			// From here on levitationStepIndex is -1 whenever no levitation takes place.
			if (!startsLevitation)
			{
				levitationStepIndex = -1;
			}
			if (startsLevitation)
			{
				List<PieceType> newPieces = new List<PieceType>();
				foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
				{
					newPieces.Add(currentStepMatch.newPiece);
				}
				// Asks whether the new pieces and bonuses already win on the next move. If so, the
				// board does not levitate and the respawn later skips spawning.
				winsOnNextMove = GameManager.Instance.MissionController.CheckIsWinOnNextMove(0, newPieces, m_currentStepBonuses);
				if (winsOnNextMove)
				{
					startsLevitation = false;
				}
			}
			if (startsLevitation)
			{
				// The levitating piece's cell is freed so that it counts as a landing option.
				// Together with its free neighbours, at least two cells are needed for levitation
				// to go ahead.
				CellPoint levitationPoint = m_currentStepMatches[levitationStepIndex].matchPoint;
				PieceType levitatingType = m_logicMatrix[levitationPoint.x, levitationPoint.y];
				m_logicMatrix[levitationPoint.x, levitationPoint.y] = PieceType.Free;
				List<CellPoint> landingCells = FindFreeCellsNearPoint(levitationPoint, m_logicMatrix);
				landingCells.Add(levitationPoint);
				if (landingCells.Count > 1)
				{
					// The soul of the lifted piece moves to the RespawnLevitation key, so it
					// follows the piece when it is dropped again from that source.
					m_souls.RenameKey(levitationPoint, PieceDragSource.RespawnLevitation);
					EventDispatcher.Instance.Raise(new UnlockGameboarCellsEvent
					{
						LockOtherCells = true,
						Cells = landingCells
					});
					// Marks the match animation whose first step sits at the levitation point, so
					// the renderer can highlight the landing cells after playing it.
					if (m_matchAnimations != null)
					{
						int animationIndex = 0;
						if (m_matchAnimations.Count > 0)
						{
							animationIndex = m_matchAnimations.IndexOf(m_matchAnimations.First((GameBoardAnimationMatch e) => e.ListOfMatchSteps[0].matchPoint.Equals(levitationPoint)));
						}
						m_matchAnimations[animationIndex].AllowLevitation = true;
						m_matchAnimations[animationIndex].CellsToHighlightForLevitation = landingCells;
					}
					isLevitation = true;
				}
				else
				{
					// No free neighbour, so the piece goes back to its cell and the move finishes
					// as a normal one.
					m_logicMatrix[levitationPoint.x, levitationPoint.y] = levitatingType;
					startsLevitation = false;
				}
			}
			for (int i = 0; i < m_currentStepMatches.Count; i++)
			{
				MatchStepDef matchStepDef = m_currentStepMatches[i];
				// When levitating, the levitating match step raises no build event; that piece counts as
				// built only once it is placed from levitation.
				if (i == levitationStepIndex && startsLevitation)
				{
					continue;
				}
				// The step number is reported as i + 1, so the first merge of the move is 1.
				// Blocked-walker upgrades report 0.
				EventDispatcher.Instance.Raise(new PieceBuildedEvent(matchStepDef.newPiece, null, pieceDragSourceDef.Id, point.Value, i + 1));
			}
		}
		// Walkers stay in place during levitation and after helicopter or saw moves. In all other
		// cases they move after the matches have freed cells.
		if (!startsLevitation && currentType != PieceType.Helicopter && currentType != PieceType.Saw)
		{
			ProcessWalkingPiecesMove(point, pieceDragSourceDef.Id);
		}
		// chestUnlocked is true when some chest reached its max level on this move. It is reported as
		// UnlockChest only for drops from levitation.
		bool chestUnlocked = ProcessGrowingPieces(point.Value, pieceDragSourceDef.Id, startsLevitation);
		// Opening only applies to the chest the player tapped through the OpenChest source, and
		// not while the board is levitating.
		if (pieceDragSourceDef.Id == PieceDragSource.OpenChest && !startsLevitation)
		{
			ProccessOpenGrowingPiece(point.Value);
		}
		// Raised even when the list is empty, with every bonus from saws, matches, super matches
		// and opened chests.
		EventDispatcher.Instance.Raise(new BonusesDroppedEvent
		{
			Bonuses = m_currentStepBonuses
		});
		if (winsOnNextMove)
		{
			m_stepFlags |= StepFlags.SkipSpawnNewPieceInRespawn;
		}
		// Tells the region the piece came from to refill or clear. A source not listed throws
		// ArgumentOutOfRangeException before the board is written back, so the caller keeps its
		// old data.
		switch (pieceDragSourceDef.Id)
		{
			case PieceDragSource.Respawn:
			case PieceDragSource.RespawnLevitation:
				// When the flag is set, by a win on the next move or an opened chest, the respawn
				// is emptied instead of refilled.
				if (!m_stepFlags.Has(StepFlags.SkipSpawnNewPieceInRespawn))
				{
					if (startsLevitation)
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
				throw new ArgumentOutOfRangeException();
		}
		// A levitation started from any other source also empties the respawn, because the lifted
		// piece now waits under the RespawnLevitation key.
		if (pieceDragSourceDef.Id != PieceDragSource.RespawnLevitation && startsLevitation)
		{
			EventDispatcher.Instance.Raise(new RespawnSetNoneEvent(true, m_souls));
		}
		// While a piece levitates, every drag region, Respawn included, is switched off so that
		// only the landing cells accept input.
		if (startsLevitation)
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
		// The board has changed, so cached crystal answers for it no longer apply.
		m_crystalPointsCache.Clear();
		AnimateAll(true);
		// Hands back copies, so later changes to the working fields cannot reach the caller's
		// arrays.
		logicMatrix = (PieceType[,])m_logicMatrix.Clone();
		modifiersMatrix = (CellModifierType[,])m_modifiersMatrix.Clone();
		souls = m_souls.Clone();
		// A drop from levitation reports PiecePlacedFromLevitation and the chest unlock. Other
		// drops report chest opening and helipad use instead.
		if (pieceDragSourceDef.Id == PieceDragSource.RespawnLevitation)
		{
			EventDispatcher.Instance.Raise(new MoveMadeEvent
			{
				LevitationStarted = startsLevitation,
				PiecePlacedFromLevitation = true,
				UnlockChest = chestUnlocked,
				PlacedPieceType = piece.CurrentType,
				PlacedPieceSoul = m_droppedPieceSoul,
				IsMatch = (m_currentStepMatches.Count > 0)
			});
		}
		else
		{
			EventDispatcher.Instance.Raise(new MoveMadeEvent
			{
				LevitationStarted = startsLevitation,
				OpenChest = (pieceDragSourceDef.Id == PieceDragSource.OpenChest),
				HelipadTake = (pieceDragSourceDef.Id == PieceDragSource.Inventory && currentType == PieceType.Helicopter),
				PlacedPieceType = piece.CurrentType,
				PlacedPieceSoul = m_droppedPieceSoul,
				IsMatch = (m_currentStepMatches.Count > 0)
			});
		}
	}

	/// <summary>
	/// Fog is cleared in one pass and shown in one animation. A saw clears its own cell and its
	/// four neighbours. Every match step clears its match point, that point's neighbours and the
	/// neighbours of every matched cell. Every upgraded walker clears its own cell and its
	/// neighbours. Chest opening leaves fog untouched.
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
			foreach (CellPoint neighbor in GetCellsNearPoint(p))
			{
				if (m_modifiersMatrix[neighbor.x, neighbor.y].Has(CellModifierType.FogOfWar))
				{
					animation.Points.Add(neighbor);
					m_modifiersMatrix[neighbor.x, neighbor.y] &= ~CellModifierType.FogOfWar;
				}
			}
		}
		// Collects the fogged cells still remaining after the saw, so the loop below only touches
		// cells that really have fog.
		HashSet<CellPoint> foggedCells = new HashSet<CellPoint>();
		for (int i = 0; i < m_modifiersMatrix.GetLength(0); i++)
		{
			for (int j = 0; j < m_modifiersMatrix.GetLength(1); j++)
			{
				if (m_modifiersMatrix[i, j].Has(CellModifierType.FogOfWar))
				{
					foggedCells.Add(new CellPoint(i, j));
				}
			}
		}
		// Nothing is left to clear, but fog removed by the saw may still need its animation.
		if (foggedCells.Count == 0)
		{
			if (animation.Points.Count > 0)
			{
				AddAnimationToQueue(animation);
			}
			return;
		}
		HashSet<CellPoint> cellsToClear = new HashSet<CellPoint>();
		foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
		{
			cellsToClear.Add(currentStepMatch.matchPoint);
			foreach (KeyValuePair<CellPoint, PieceSoul> matchedPiece in currentStepMatch.matchedPieces)
			{
				foreach (CellPoint neighbor in GetCellsNearPoint(matchedPiece.Key))
				{
					cellsToClear.Add(neighbor);
				}
			}
			foreach (CellPoint neighbor in GetCellsNearPoint(currentStepMatch.matchPoint))
			{
				cellsToClear.Add(neighbor);
			}
		}
		foreach (CellPoint currentStepUpgradedPiece in m_currentStepUpgradedPieces)
		{
			List<CellPoint> upgradedNeighbors = GetCellsNearPoint(currentStepUpgradedPiece);
			cellsToClear.Add(currentStepUpgradedPiece);
			foreach (CellPoint neighbor in upgradedNeighbors)
			{
				cellsToClear.Add(neighbor);
			}
		}
		foreach (CellPoint cell in cellsToClear)
		{
			if (foggedCells.Contains(cell))
			{
				m_modifiersMatrix[cell.x, cell.y] &= ~CellModifierType.FogOfWar;
				foggedCells.Remove(cell);
				animation.Points.Add(cell);
			}
		}
		if (animation.Points.Count > 0)
		{
			AddAnimationToQueue(animation);
		}
	}

	/// <summary>
	/// Expects the soul at the drop point to be a ChestSoul, because the cast fails for any other
	/// soul. Only an opened chest is removed. Its rewards become bonuses, the cell becomes free and
	/// the respawn is emptied for this move.
	/// </summary>
	private void ProccessOpenGrowingPiece(CellPoint dropPoint)
	{
		ChestSoul chestSoul = (ChestSoul)m_souls[dropPoint];
		if (chestSoul.IsOpened())
		{
			GameBoardAnimationChest animation = new GameBoardAnimationChest
			{
				Point = dropPoint
			};
			// An opened chest replaces the next respawn piece, so the respawn switch in Step
			// empties the respawn instead of refilling it.
			m_stepFlags |= StepFlags.SkipSpawnNewPieceInRespawn;
			animation.Open = true;
			animation.Bonuses = new List<BonusDef>();
			foreach (Price rewardResource in chestSoul.RewardResources)
			{
				BonusDef bonusDef = new BonusDef
				{
					Amount = rewardResource.Amount,
					CurrencyType = rewardResource.Currency
				};
				animation.Bonuses.Add(bonusDef);
				m_currentStepBonuses.Add(bonusDef);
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
	/// Each growing piece gains at most one level per match step that touches any of its four
	/// neighbours. For example, with three steps where steps 0 and 2 touch a chest, its counts are
	/// [1,0,1] and it gains 2 levels. Returns true if any chest reached its max level during this
	/// call.
	/// </summary>
	private bool ProcessGrowingPieces(CellPoint dropPoint, PieceDragSource pieceDragSource, bool levitation)
	{
		bool result = false;
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Growing);
		if (cellsWithPieceWithBehaviour.Count == 0)
		{
			return false;
		}
		Dictionary<CellPoint, List<int>> countsByChest = new Dictionary<CellPoint, List<int>>();
		List<HashSet<CellPoint>> matchStepCells = new List<HashSet<CellPoint>>();
		foreach (MatchStepDef currentStepMatch in m_currentStepMatches)
		{
			// The cells of a step are its match point plus its matched cells, leaving out cells
			// whose current type is Wall.
			HashSet<CellPoint> stepCells = new HashSet<CellPoint>();
			stepCells.Add(currentStepMatch.matchPoint);
			foreach (CellPoint matchedCell in currentStepMatch.matchedPieces.Keys)
			{
				if (m_logicMatrix[matchedCell.x, matchedCell.y] != PieceType.Wall)
				{
					stepCells.Add(matchedCell);
				}
			}
			matchStepCells.Add(stepCells);
		}
		// First decides which growing pieces are touched by any step at all. Untouched ones get no
		// entry and no animation.
		foreach (CellPoint chestCell in cellsWithPieceWithBehaviour)
		{
			foreach (CellPoint neighbor in GetCellsNearPoint(chestCell))
			{
				for (int i = 0; i < matchStepCells.Count; i++)
				{
					if (!countsByChest.ContainsKey(chestCell) && matchStepCells[i].Contains(neighbor))
					{
						countsByChest.Add(chestCell, new List<int>());
						break;
					}
				}
			}
		}
		// Builds a 0 or 1 entry for every step, in step order, so the animation can show growth
		// step by step.
		foreach (CellPoint chestCell in countsByChest.Keys.ToArray())
		{
			List<CellPoint> chestNeighbors = GetCellsNearPoint(chestCell);
			for (int k = 0; k < matchStepCells.Count; k++)
			{
				countsByChest[chestCell].Add(0);
				if (chestNeighbors.Intersect(matchStepCells[k]).Any())
				{
					countsByChest[chestCell][k] = 1;
				}
			}
		}
		foreach (KeyValuePair<CellPoint, List<int>> chestEntry in countsByChest)
		{
			CellPoint chestCell = chestEntry.Key;
			int levelsToAdd = countsByChest[chestCell].Sum((int e) => e);
			ChestSoul chestSoul = (ChestSoul)m_souls[chestCell];
			int currentLevel = chestSoul.CurrentLevel;
			bool levelChanged = chestSoul.IncLevel(levelsToAdd);
			// Once one chest has newly reached max level the result stays true. A chest that was
			// already at max before this call does not count.
			if (!result)
			{
				result = (chestSoul.MaxLevel == chestSoul.CurrentLevel && currentLevel != chestSoul.MaxLevel);
			}
			if (levelChanged)
			{
				GameBoardAnimationChest animation = new GameBoardAnimationChest
				{
					Point = chestCell,
					CountByMatchSteps = countsByChest[chestCell]
				};
				AddAnimationToQueue(animation);
			}
		}
		return result;
	}

	/// <summary>
	/// Moves each teleporter to a random free cell, or to the first free cell when a bot is running
	/// so that runs repeat. Each target cell is used once. The free list is taken before any move,
	/// so cells vacated by teleporters are not reused this step. The pass stops early when free
	/// cells run out.
	/// </summary>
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
		foreach (CellPoint teleporterCell in cellsWithPieceWithBehaviour)
		{
			if (freeCells.Count == 0)
			{
				break;
			}
			int freeCellIndex = RandomUtils.IntRange(0, freeCells.Count);
			if (Bot.Instance.Mode != BotMode.None)
			{
				freeCellIndex = 0;
			}
			CellPoint targetCell = freeCells[freeCellIndex];
			freeCells.RemoveAt(freeCellIndex);
			PieceType pieceType = m_logicMatrix[teleporterCell.x, teleporterCell.y];
			m_logicMatrix[targetCell.x, targetCell.y] = pieceType;
			m_logicMatrix[teleporterCell.x, teleporterCell.y] = PieceType.Free;
			// The teleporter's soul follows it to the new cell.
			m_souls.RenameKey(teleporterCell, targetCell);
			GameBoardAnimationTeleport animation = new GameBoardAnimationTeleport
			{
				From = teleporterCell,
				To = targetCell,
				PieceType = pieceType
			};
			AddAnimationToQueue(animation);
		}
	}

	/// <summary>
	/// Upgrades walkers that cannot move. IsWalkingBlocked marks a walker blocked when its
	/// connected group of walkers touches no free cell and no teleporter. Each blocked region of
	/// one type becomes its NextType. Any region of the new type with three or more cells then
	/// merges at the drop point or at the cell closest to it. A saw on a walker takes a separate
	/// branch that upgrades the sawn walker.
	/// </summary>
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
		List<CellPoint> blockedCells = cellsWithPieceWithBehaviour.Where(IsWalkingBlocked).ToList();
		Logger.Log("blockedCells.count " + blockedCells.Count);
		// A saw dropped into fog only clears fog, so walkers are left alone.
		if (isSaw && m_modifiersMatrix[dropPoint.Value.x, dropPoint.Value.y].Has(CellModifierType.FogOfWar))
		{
			return;
		}
		// Non-saw drops take the region branch whenever any walker is blocked. Saw drops take it
		// only when more than one walker is blocked and the sawn cell is one of them.
		if ((blockedCells.Count > 0 && !isSaw) || (blockedCells.Count > 1 && blockedCells.Exists((CellPoint c) => c.Equals(dropPoint)) && isSaw))
		{
			List<List<CellPoint>> blockedRegions = new List<List<CellPoint>>();
			// Splits the blocked cells into connected same-type regions. Each fill removes its
			// cells from the list, so the loop ends once every blocked cell belongs to a region.
			while (blockedCells.Count > 0)
			{
				CellPoint firstCell = blockedCells[0];
				PieceType regionType = m_logicMatrix[firstCell.x, firstCell.y];
				List<CellPoint> region = FindRegionFilled(firstCell, regionType, m_logicMatrix, true);
				blockedRegions.Add(region);
				foreach (CellPoint regionCell in region)
				{
					blockedCells.Remove(regionCell);
				}
			}
			CellPoint targetCell = blockedRegions[0][0];
			Piece regionPiece = null;
			List<CellPoint> upgradedCells = new List<CellPoint>();
			foreach (List<CellPoint> region in blockedRegions)
			{
				// The region is merged toward the cell nearest the drop point, or toward its first
				// cell when there is no drop point.
				targetCell = dropPoint.HasValue ? FindClosestCell(region, dropPoint.Value) : region[0];
				PieceType regionType = m_logicMatrix[targetCell.x, targetCell.y];
				regionPiece = PieceFactory.Instance.GetPieceAsPiece(regionType);
				// Walker types with no next type stay as they are.
				if (regionPiece.NextType == PieceType.None)
				{
					continue;
				}
				PieceType nextType = regionPiece.NextType;
				foreach (CellPoint regionCell in region)
				{
					m_currentStepUpgradedPieces.Add(regionCell);
					m_logicMatrix[regionCell.x, regionCell.y] = nextType;
					// Walkers are not expected to carry souls. If one is found it is removed and
					// an error is logged.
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
			// Groups the upgraded cells again by their new type. The flood fill can now also take
			// in existing pieces of that type next to the upgraded cells.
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
					targetCell = FindClosestCell(region, dropPoint.Value);
				}
				// A region of three or more merges: the target cell is emptied and the upgraded
				// type is placed there again in upgrade mode, which runs the match chain without
				// another build event.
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
		else if (blockedCells.Count >= 0 && isSaw)
		{
			CellPoint sawCell = dropPoint.Value;
			PieceType pieceType = m_logicMatrix[sawCell.x, sawCell.y];
			Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(pieceType);
			if (pieceAsPiece.NextType == PieceType.None)
			{
				return;
			}
			PieceType nextType = pieceAsPiece.NextType;
			m_logicMatrix[sawCell.x, sawCell.y] = nextType;
			if (m_souls.Remove(sawCell))
			{
				Logger.LogError("Souls not supported for walking pieces");
			}
			EventDispatcher.Instance.Raise(new PieceBuildedEvent(nextType, null, pieceDragSource, sawCell, 0));
			GameBoardAnimationUpgrade animation = new GameBoardAnimationUpgrade
			{
				PieceType = nextType,
				Point = sawCell
			};
			AddAnimationToQueue(animation);
			// Checks again which of the walkers found before the upgrade are now blocked, and
			// upgrades every one of them to the sawn walker's new type.
			blockedCells = cellsWithPieceWithBehaviour.Where(IsWalkingBlocked).ToList();
			if (blockedCells.Count > 0)
			{
				foreach (CellPoint blockedCell in blockedCells)
				{
					m_currentStepUpgradedPieces.Add(blockedCell);
					m_logicMatrix[blockedCell.x, blockedCell.y] = nextType;
					if (m_souls.Remove(blockedCell))
					{
						Logger.LogError("Souls not supported for walking pieces");
					}
					EventDispatcher.Instance.Raise(new PieceBuildedEvent(nextType, null, pieceDragSource, blockedCell, 0));
					GameBoardAnimationUpgrade blockedAnimation = new GameBoardAnimationUpgrade
					{
						PieceType = nextType,
						Point = blockedCell
					};
					AddAnimationToQueue(blockedAnimation);
				}
			}
			// If the sawn cell now sits in a region of three or more of its new type, the region
			// merges at the sawn cell.
			List<CellPoint> upgradedRegion = FindRegionFilled(sawCell, nextType, m_logicMatrix, true);
			if (upgradedRegion.Count >= 3)
			{
				m_logicMatrix[sawCell.x, sawCell.y] = PieceType.Free;
				if (m_souls.Remove(sawCell))
				{
					Logger.LogError("Souls not supported for walking pieces");
				}
				PlacePieceAndCheckMatches(nextType, pieceDragSource, sawCell, true);
			}
		}
	}

	/// <summary>
	/// Moves each walker at most once, to a random free neighbour, or to the first one when a bot
	/// is running. A walker is dropped from the list once it has moved. Passes repeat while any
	/// walker moved, so a walker blocked by another can still move after that one leaves. The
	/// animation carries the step's matches so that walks can be shown alongside them.
	/// </summary>
	private void ProcessWalkingPiecesMove(CellPoint? dropPoint, PieceDragSource pieceDragSource)
	{
		if (pieceDragSource == PieceDragSource.OpenChest)
		{
			return;
		}
		List<CellPoint> cellsWithPieceWithBehaviour = GetCellsWithPieceWithBehaviour(PieceBehaviour.Walking);
		// Copies the points, so the moving list holds its own CellPoint objects.
		List<CellPoint> cellsToMove = cellsWithPieceWithBehaviour.Select((CellPoint item) => (CellPoint)item.Clone()).ToList();
		GameBoardAnimationWalk gameBoardAnimationWalk = new GameBoardAnimationWalk();
		bool anyMoved = true;
		while (anyMoved)
		{
			anyMoved = false;
			for (int i = cellsToMove.Count - 1; i >= 0; i--)
			{
				CellPoint walkerCell = cellsToMove[i];
				List<CellPoint> freeNeighbors = FindFreeCellsNearPoint(walkerCell, m_logicMatrix);
				if (freeNeighbors.Count != 0)
				{
					PieceType pieceType = m_logicMatrix[walkerCell.x, walkerCell.y];
					int targetIndex = RandomUtils.IntRange(0, freeNeighbors.Count);
					if (Bot.Instance.Mode != BotMode.None)
					{
						targetIndex = 0;
					}
					CellPoint targetCell = freeNeighbors[targetIndex];
					m_logicMatrix[targetCell.x, targetCell.y] = pieceType;
					m_logicMatrix[walkerCell.x, walkerCell.y] = PieceType.Free;
					// The walker's soul, if any, follows it to the new cell.
					m_souls.RenameKey(walkerCell, targetCell);
					cellsToMove.RemoveAt(i);
					gameBoardAnimationWalk.WalkDefs.Add(new WalkDef
					{
						PieceType = pieceType,
						From = walkerCell,
						To = targetCell
					});
					anyMoved = true;
				}
			}
		}
		if (gameBoardAnimationWalk.WalkDefs.Count > 0)
		{
			gameBoardAnimationWalk.Mathes = m_currentStepMatches;
			AddAnimationToQueue(gameBoardAnimationWalk);
		}
	}

	/// <summary>
	/// Drops from an opened chest place nothing, because the tapped chest stays on its cell. Any
	/// other source writes the type, moves the soul from the source key to the cell and runs the
	/// match chain.
	/// </summary>
	private void PlaceCommonPiece(PieceType pieceType, PieceDragSource pieceDragSource, CellPoint point)
	{
		if (pieceDragSource != PieceDragSource.OpenChest)
		{
			m_logicMatrix[point.x, point.y] = pieceType;
			m_souls.RenameKey(pieceDragSource, point);
			PlacePieceAndCheckMatches(pieceType, pieceDragSource, point);
		}
	}

	/// <summary>
	/// Walkers are placed without a match check, because FindMatches stops at once on walking
	/// types. They raise a build event and a spawn animation that uses the dragged piece's skin.
	/// </summary>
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

	/// <summary>
	/// Lifts whatever piece is on the cell. A soul is created if the piece has none, and it is
	/// flagged as moved. The piece type goes to the helipad region for this tag and to the respawn
	/// queue. The soul is renamed to the Respawn key, so it travels with the lifted piece. Returns
	/// true, so nothing is placed on the freed cell.
	/// </summary>
	private bool TryUseHelicopter(PieceType pieceType, CellPoint cellPoint, int tag)
	{
		if (pieceType == PieceType.Helicopter)
		{
			PieceType liftedType = m_logicMatrix[cellPoint.x, cellPoint.y];
			m_logicMatrix[cellPoint.x, cellPoint.y] = PieceType.Free;
			PieceSoul liftedSoul;
			if (!m_souls.TryGetValue(cellPoint, out liftedSoul))
			{
				liftedSoul = new PieceSoul();
				m_souls.Add(cellPoint, liftedSoul);
			}
			liftedSoul.IsMovedByJohn = true;
			EventDispatcher.Instance.Raise(new UpdateHelipadPieceEvent
			{
				pieceToSet = liftedType,
				Tag = tag
			});
			EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent
			{
				Matrix = m_logicMatrix,
				ModifiersMatrix = m_modifiersMatrix,
				Souls = m_souls,
				PreserveQueue = true,
				PieceType = liftedType,
				IsHelipadUsed = true
			});
			m_souls.RenameKey(cellPoint, PieceDragSource.Respawn);
			GameBoardAnimationUseHelicopter animation = new GameBoardAnimationUseHelicopter
			{
				Point = cellPoint,
				PieceType = liftedType,
				Soul = liftedSoul,
				RegionTag = tag
			};
			AddAnimationToQueue(animation);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The crystal becomes the neighbour type that gives the best match. When no neighbour matches,
	/// the cell is left Free and true is still returned, so the crystal is used up without placing
	/// a piece. Upgrade mode skips the build event for the chosen type.
	/// </summary>
	private bool TryUseCrystal(PieceType pieceToPlace, PieceDragSource pieceDragSource, CellPoint point)
	{
		if (pieceToPlace == PieceType.Crystal)
		{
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

	/// <summary>
	/// A saw into fog only queues a fog animation, because ProcessFogOfWar clears the fog later.
	/// Otherwise a walker with a next type is left to ProcessWalkingPiecesBlock, and a teleporter
	/// with a next type is upgraded through the match chain. Any other piece is removed, and a
	/// cargo soul on it pays out its bonus.
	/// </summary>
	private bool TryUseSaw(PieceType pieceToPlace, PieceDragSource pieceDragSource, CellPoint p)
	{
		if (pieceToPlace == PieceType.Saw)
		{
			if (m_modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar))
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
				List<BonusDef> bonuses = null;
				PieceSoul soul;
				m_souls.TryGetValue(p, out soul);
				PieceType pieceType = m_logicMatrix[p.x, p.y];
				Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(pieceType);
				bool upgraded = false;
				if (pieceAsPiece.Behaviour != PieceBehaviour.Walking || pieceAsPiece.NextType == PieceType.None)
				{
					if (pieceAsPiece.Behaviour == PieceBehaviour.Teleporting && pieceAsPiece.NextType != PieceType.None)
					{
						upgraded = true;
						PlacePieceAndCheckMatches(pieceAsPiece.NextType, pieceDragSource, p);
					}
					else
					{
						bonuses = GetBonusForSoul(p);
						if (bonuses != null)
						{
							m_currentStepBonuses.AddRange(bonuses);
						}
						m_logicMatrix[p.x, p.y] = PieceType.Free;
						m_souls.Remove(p);
					}
				}
				GameBoardAnimationSaw animation = new GameBoardAnimationSaw
				{
					Point = p,
					Mode = ((!upgraded) ? GameBoardAnimationSawMode.Default : GameBoardAnimationSawMode.Upgrade),
					Soul = soul,
					Bonuses = bonuses
				};
				AddAnimationToQueue(animation);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries each distinct neighbour type, walls and free cells excluded, as if dropped at p, using
	/// FindMatches in test mode on copies. The winner has the highest Score for its final chained
	/// piece. Ties go to the type that matched more pieces. For example, two types both ending at
	/// Score 50 with 3 and 5 matched cells pick the second. Returns Free when nothing matches.
	/// </summary>
	public PieceType FindBestMatchForCrystal(CellPoint p, PieceType[,] logicMatrix = null, Dictionary<object, PieceSoul> soulsDict = null)
	{
		// Without matrices passed in, the board's own clones are used, which need Init.
		PieceType[,] pieceTypes = logicMatrix ?? m_gameBoard.GetLogicMatrixClone();
		Dictionary<object, PieceSoul> souls = soulsDict ?? m_gameBoard.GetSoulsDictionaryClone();
		PieceType bestType = PieceType.Free;
		int bestScore = 0;
		int bestMatchedCount = 0;
		foreach (PieceType neighbor in GetNeighborsTypes(p, true, pieceTypes))
		{
			List<MatchStepDef> stepsList;
			List<CellPoint> listOfMatchedPieces;
			PieceType resultPieceType;
			PieceType[,] resultMatrix;
			Dictionary<object, PieceSoul> resultSouls;
			int score;
			if (FindMatches(true, pieceTypes, souls, p, neighbor, out resultMatrix, out resultSouls, out listOfMatchedPieces, out resultPieceType, out stepsList, out score))
			{
				Piece resultPiece = PieceFactory.Instance.GetPiece(resultPieceType).GetComponent<Piece>();
				if (resultPiece.Score > bestScore || listOfMatchedPieces.Count > bestMatchedCount && resultPiece.Score >= bestScore)
				{
					bestScore = resultPiece.Score;
					bestMatchedCount = listOfMatchedPieces.Count;
					bestType = neighbor;
				}
			}
		}
		return bestType;
	}

	/// <summary>
	/// Chains merges at the drop point. While the current type has a NextType, is not a walker or
	/// teleporter, and has at least two connected same-type cells besides the drop point, those
	/// cells become Free and the drop point becomes NextType, and the loop goes round again. For
	/// example, dropping A next to two A cells gives a B at the drop point, which then checks its
	/// own B region. Only copies are changed. Test mode leaves m_currentStepBonuses untouched.
	/// </summary>
	public bool FindMatches(bool testMode, PieceType[,] currentMatrix, Dictionary<object, PieceSoul> currentSouls, CellPoint dropPoint, PieceType droppedPieceType, out PieceType[,] resultMatrix, out Dictionary<object, PieceSoul> resultSouls, out List<CellPoint> listOfMatchedPieces, out PieceType resultPieceType, out List<MatchStepDef> stepsList, out int score)
	{
		resultMatrix = (PieceType[,])currentMatrix.Clone();
		resultSouls = currentSouls.Clone();
		listOfMatchedPieces = new List<CellPoint>();
		resultPieceType = droppedPieceType;
		stepsList = new List<MatchStepDef>();
		bool result = false;
		bool matched = false;
		do
		{
			Piece currentPiece = PieceFactory.Instance.GetPiece(resultPieceType).GetComponent<Piece>();
			if (currentPiece.NextType == PieceType.None)
			{
				break;
			}
			if (currentPiece.Behaviour == PieceBehaviour.Walking || currentPiece.Behaviour == PieceBehaviour.Teleporting)
			{
				break;
			}
			List<CellPoint> matchedCells = FindRegionFilled(dropPoint, resultPieceType, resultMatrix, false);
			// The region leaves out the drop point, so two other cells make a three-piece match.
			matched = (matchedCells.Count >= 2);
			if (matched)
			{
				result = true;

				MatchStepDef matchStepDef = new MatchStepDef();
				matchStepDef.matchedPieces = new Dictionary<CellPoint, PieceSoul>();
				foreach (CellPoint matchedCell in matchedCells)
				{
					PieceSoul soul;
					resultSouls.TryGetValue(matchedCell, out soul);
					matchStepDef.matchedPieces.Add(matchedCell, soul);
				}
				matchStepDef.matchPoint = dropPoint;
				matchStepDef.newPiece = currentPiece.NextType;
				// Reads the drop point's soul before it is removed below. Cargo on the dropped
				// piece counts for this step's bonuses.
				resultSouls.TryGetValue(dropPoint, out matchStepDef.droppedPieceSoul);
				matchStepDef.droppedPiece = resultPieceType;

				matchStepDef.spawnedBonuses = GetBonusesForMatch(matchStepDef);
				stepsList.Add(matchStepDef);
				if (!testMode)
				{
					m_currentStepBonuses.AddRange(matchStepDef.spawnedBonuses);
				}
				resultPieceType = currentPiece.NextType;
				listOfMatchedPieces.AddRange(matchedCells);
				resultMatrix[dropPoint.x, dropPoint.y] = resultPieceType;
				resultSouls.Remove(dropPoint);
				foreach (CellPoint matchedCell in matchedCells)
				{
					resultMatrix[matchedCell.x, matchedCell.y] = PieceType.Free;
					resultSouls.Remove(matchedCell);
				}
			}
		}
		while (matched);
		// Without any match the result type is reported as Free and the score as zero.
		if (!result)
		{
			resultPieceType = PieceType.Free;
			score = 0;
		}
		else
		{
			int totalScore = 0;
			for (int i = 0; i < stepsList.Count; i++)
			{
				MatchStepDef matchStepDef = stepsList[i];
				// The combo multiplier grows by 0.2 per step in the chain. Extra score is a third
				// of the base per piece beyond three. For example, base 100 with four pieces at
				// step index 1 gives (100 + 33.3) × 1.2 = 160, and after rounding to tens the
				// result is 160. A plain three-piece first step scores exactly its base.
				float comboMultiplier = 1f + i * 0.2f;
				float baseScore = PieceFactory.Instance.GetPiece(matchStepDef.newPiece).GetComponent<Piece>().Score;
				float stepScore = baseScore;
				float extraPiecesScore = baseScore / 3f * (matchStepDef.matchedPieces.Count + 1 - 3);
				stepScore += extraPiecesScore;
				stepScore *= comboMultiplier;
				int earnedScore = (int)Math.Round(stepScore / 10f) * 10;
				totalScore += earnedScore;
				matchStepDef.EarnedScore = earnedScore;
				if (extraPiecesScore > 0.1f)
				{
					matchStepDef.IsSuperMatch = true;
				}
				if (comboMultiplier > 1.01f)
				{
					matchStepDef.IsKomboMatch = true;
				}
			}
			// Chains at least as long as the first super-match entry add super-match rewards to
			// the last step's bonus list.
			if (stepsList.Count >= GameData.Instanse.SuperMatchBonuses[0].MatchCount)
			{
				stepsList[stepsList.Count - 1].spawnedBonuses.AddRange(GetBonusesForSuperMatch(stepsList.Count));
			}
			score = totalScore;
		}
		return result;
	}

	/// <summary>
	/// Returns null when no soul is stored at the cell or when the soul carries no cargo.
	/// </summary>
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
		List<BonusDef> bonuses = null;
		// Only a soul whose exact runtime type is PieceWithCargoSoul pays out, as one virtual
		// cargo bonus with its price.
		if (soul.GetType() == typeof(PieceWithCargoSoul))
		{
			bonuses = new List<BonusDef>();
			PieceWithCargoSoul pieceWithCargoSoul = (PieceWithCargoSoul)soul;
			bonuses.Add(new BonusDef
			{
				CurrencyType = pieceWithCargoSoul.Price.Currency,
				Amount = pieceWithCargoSoul.Price.Amount,
				Virtual = true,
				Cargo = true
			});
		}
		return bonuses;
	}

	/// <summary>
	/// Cargo bonuses from matched or dropped souls replace the normal match rewards. Without cargo,
	/// the new piece's own match bonuses are added, plus combo coins equal to ComboMatchBonus times
	/// the pieces beyond three. For example, ComboMatchBonus 5 with five pieces gives 10 coins,
	/// while a three-piece match gives 0 coins and adds no coin entry.
	/// </summary>
	private List<BonusDef> GetBonusesForMatch(MatchStepDef def)
	{
		List<BonusDef> bonuses = new List<BonusDef>();
		bool hasCargo = false;
		foreach (KeyValuePair<CellPoint, PieceSoul> matchedPiece in def.matchedPieces)
		{
			if (matchedPiece.Value != null)
			{
				List<BonusDef> bonusForSoul = GetBonusForSoul(matchedPiece.Value);
				if (bonusForSoul != null)
				{
					bonuses.AddRange(bonusForSoul);
					hasCargo = true;
				}
			}
		}
		if (def.droppedPieceSoul != null)
		{
			List<BonusDef> droppedSoulBonus = GetBonusForSoul(def.droppedPieceSoul);
			if (droppedSoulBonus != null)
			{
				bonuses.AddRange(droppedSoulBonus);
				hasCargo = true;
			}
		}
		if (!hasCargo)
		{
			List<BonusDef> bonusesForMatch = PieceFactory.Instance.GetPiece(def.newPiece).GetComponent<Piece>().GetBonusesForMatch();
			if (bonusesForMatch != null)
			{
				bonuses.AddRange(bonusesForMatch);
			}
			ObscuredInt comboCoins = (int)Math.Round((float)GameData.Instanse.ComboMatchBonus * (def.matchedPieces.Count + 1 - 3));
			if (comboCoins > 0)
			{
				bonuses.Add(new BonusDef
				{
					CurrencyType = CurrencyType.Coin,
					Amount = comboCoins
				});
			}
		}
		return bonuses;
	}

	/// <summary>
	/// FindLast takes the last entry in list order whose MatchCount is at most the chain length,
	/// and its rewards become the bonuses.
	/// </summary>
	private List<BonusDef> GetBonusesForSuperMatch(int count)
	{
		List<BonusDef> bonuses = new List<BonusDef>();
		List<Price> rewards = GameData.Instanse.SuperMatchBonuses.FindLast((MatchBonusData data) => data.MatchCount <= count).Rewards;
		foreach (Price reward in rewards)
		{
			bonuses.Add(new BonusDef
			{
				CurrencyType = reward.Currency,
				Amount = reward.Amount
			});
		}
		return bonuses;
	}

	/// <summary>
	/// FindMatches writes straight over m_logicMatrix and m_souls through its out parameters. A
	/// match raises a score event and queues an animation that is also recorded for the levitation
	/// code. No match queues a spawn animation with the dragged piece's skin. Upgrade mode skips
	/// the initial build event, for callers that raise their own or that re-place a piece.
	/// </summary>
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
		if (FindMatches(false, m_logicMatrix, m_souls, dropPoint, droppedPieceType, out m_logicMatrix, out m_souls, out listOfMatchedPieces, out resultPieceType, out stepsList, out score))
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
			m_souls.TryGetValue(dropPoint, out PieceSoul soul);

			GameBoardAnimation animation = new GameBoardAnimationSpawn
			{
				PieceType = droppedPieceType,
				Point = dropPoint,
				Skin = m_droppedPiece.CurrentSkinIndex,
				Soul = soul,
			};
			AddAnimationToQueue(animation);
		}
	}

	/// <summary>
	/// Under NUnit the board is taken as 6 by 6, because no settings component is available.
	/// </summary>
	private bool IsCellExists(CellPoint p)
	{
		int width = 6;
		int height = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			width = m_gameBoardSettings.FieldWidth;
			height = m_gameBoardSettings.FieldHeight;
		}
		return p.x >= 0 && p.y >= 0 && p.x < width && p.y < height;
	}

	/// <summary>
	/// Checks the four edge-adjacent cells that lie on the board and returns each distinct type
	/// once. A null matrix falls back to the board's clone.
	/// </summary>
	private HashSet<PieceType> GetNeighborsTypes(CellPoint p, bool skipWallAndFree, PieceType[,] matrix)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		HashSet<PieceType> neighborTypes = new HashSet<PieceType>();
		CellPoint[] neighbors = new CellPoint[4]
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		foreach (CellPoint neighbor in neighbors)
		{
			if (IsCellExists(neighbor))
			{
				PieceType pieceType = pieceTypes[neighbor.x, neighbor.y];
				if (skipWallAndFree && (pieceType == PieceType.Free || pieceType == PieceType.Wall))
				{
					continue;
				}
				neighborTypes.Add(pieceType);
			}
		}
		return neighborTypes;
	}

	/// <summary>
	/// Flood-fills a clone, so marking visited cells never touches the caller's matrix. The start
	/// cell is always included whatever its type, which lets an empty cell act as a crystal target.
	/// With considerFog, fogged cells are set to None so the fill cannot cross them.
	/// </summary>
	private List<CellPoint> FindRegionFilled(CellPoint p, PieceType pieceType, PieceType[,] matrix, bool includeTargetPoint, bool considerFog = false)
	{
		PieceType[,] pieceTypes = (PieceType[,])matrix.Clone();
		List<CellPoint> region = new List<CellPoint>();
		if (considerFog && m_modifiersMatrix != null)
		{
			for (int i = 0; i < m_modifiersMatrix.GetLength(0); i++)
			{
				for (int j = 0; j < m_modifiersMatrix.GetLength(1); j++)
				{
					if (m_modifiersMatrix[i, j].Has(CellModifierType.FogOfWar))
					{
						pieceTypes[i, j] = PieceType.None;
					}
				}
			}
		}
		FindRegionCell(p.x, p.y, pieceType, pieceTypes, region, true);
		if (!includeTargetPoint)
		{
			// Removes the start cell, which the fill always adds first.
			region.Remove(region.Find((CellPoint c) => c.Equals(p)));
		}
		return region;
	}

	/// <summary>
	/// Depth-first fill over the four edge neighbours. A visited cell is overwritten with Marker so
	/// that it is never added twice. Recursion depth can reach the size of the region.
	/// </summary>
	private void FindRegionCell(int x, int y, PieceType pieceType, PieceType[,] tempMatrix, List<CellPoint> region, bool isFirst = false)
	{
		int width = 6;
		int height = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			width = m_gameBoardSettings.FieldWidth;
			height = m_gameBoardSettings.FieldHeight;
		}
		if (x >= 0 && x <= width - 1 && y >= 0 && y <= height - 1 && (isFirst || tempMatrix[x, y] == pieceType))
		{
			tempMatrix[x, y] = PieceType.Marker;
			region.Add(new CellPoint(x, y));
			FindRegionCell(x - 1, y, pieceType, tempMatrix, region);
			FindRegionCell(x + 1, y, pieceType, tempMatrix, region);
			FindRegionCell(x, y - 1, pieceType, tempMatrix, region);
			FindRegionCell(x, y + 1, pieceType, tempMatrix, region);
		}
	}

	/// <summary>
	/// Neighbours are checked left, right, y−1, y+1, so bot mode, which takes index 0, prefers the
	/// left cell.
	/// </summary>
	public List<CellPoint> FindFreeCellsNearPoint(CellPoint p, PieceType[,] matrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> freeCells = new List<CellPoint>();
		CellPoint[] neighbors = new CellPoint[4]
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		foreach (CellPoint neighbor in neighbors)
		{
			if (IsCellExists(neighbor))
			{
				if (pieceTypes[neighbor.x, neighbor.y] == PieceType.Free)
				{
					freeCells.Add(neighbor);
				}
			}
		}
		return freeCells;
	}

	/// <summary>
	/// Results are cached per point until the next Step. Neighbour types with no next type and
	/// walkers or teleporters are skipped, because FindMatches would not merge them. Two connected
	/// cells of one type next to p are enough.
	/// </summary>
	public bool IsCanMatchUsingCrystalAtPoint(CellPoint p, PieceType[,] matrix = null, CellModifierType[,] modifiersMatrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		if (m_crystalPointsCache.TryGetValue(p, out bool canMatch))
		{
			return canMatch;
		}
		foreach (PieceType neighborType in GetNeighborsTypes(p, true, matrix))
		{
			Piece pieceAsPiece = PieceFactory.Instance.GetPieceAsPiece(neighborType);
			if (pieceAsPiece.NextType == PieceType.None || pieceAsPiece.Behaviour == PieceBehaviour.Walking || pieceAsPiece.Behaviour == PieceBehaviour.Teleporting)
			{
				continue;
			}
			if (FindRegionFilled(p, neighborType, pieceTypes, false).Count >= 2)
			{
				m_crystalPointsCache.Add(p, true);
				return true;
			}
		}
		m_crystalPointsCache.Add(p, false);
		return false;
	}

	/// <summary>
	/// Returns the on-board edge neighbours in the order left, right, y−1, y+1. Corner cells get
	/// two neighbours and edge cells get three.
	/// </summary>
	public List<CellPoint> GetCellsNearPoint(CellPoint p)
	{
		List<CellPoint> neighbors = new List<CellPoint>
		{
			new CellPoint(p.x - 1, p.y),
			new CellPoint(p.x + 1, p.y),
			new CellPoint(p.x, p.y - 1),
			new CellPoint(p.x, p.y + 1)
		};
		for (int i = neighbors.Count - 1; i >= 0; i--)
		{
			if (!IsCellExists(neighbors[i]))
			{
				neighbors.RemoveAt(i);
			}
		}
		return neighbors;
	}

	public List<CellPoint> FindAllCellWithObjectOfType(PieceType pieceType, PieceType[,] matrix = null)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> cells = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (pieceTypes[i, j] == pieceType)
				{
					cells.Add(new CellPoint(i, j));
				}
			}
		}
		return cells;
	}

	/// <summary>
	/// Scans column by column and skips None cells, so callers see cells ordered by x, then y.
	/// </summary>
	private List<CellPoint> GetCellsWithPieceWithBehaviour(PieceBehaviour behaviour)
	{
		List<CellPoint> cells = new List<CellPoint>();
		for (int i = 0; i < m_logicMatrix.GetLength(0); i++)
		{
			for (int j = 0; j < m_logicMatrix.GetLength(1); j++)
			{
				PieceType pieceType = m_logicMatrix[i, j];
				if (pieceType == PieceType.None)
				{
					continue;
				}
				if (PieceFactory.Instance.GetPieceAsPiece(pieceType).Behaviour == behaviour)
				{
					cells.Add(new CellPoint(i, j));
				}
			}
		}
		return cells;
	}

	/// <summary>
	/// Uses the working matrix of the current or last Step when one exists, and the board's clone
	/// only before the first Step.
	/// </summary>
	public List<CellPoint> FindAllCellsWithType(PieceType type)
	{
		PieceType[,] pieceTypes = m_logicMatrix ?? m_gameBoard.GetLogicMatrixClone();
		List<CellPoint> cells = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (pieceTypes[i, j] == type)
				{
					cells.Add(new CellPoint(i, j));
				}
			}
		}
		return cells;
	}

	private bool IsFreeCellsOnBoard()
	{
		return IsAnyPieceWithTypeOnBoard(PieceType.Free);
	}

	private bool IsAnyPieceWithTypeOnBoard(PieceType type)
	{
		PieceType[,] matrix = m_logicMatrix;
		int width = matrix.GetLength(0);
		int height = matrix.GetLength(1);
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				if (matrix[i, j] == type)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses squared distance. The first of several equally close cells wins, because the comparison
	/// is strict. An empty list returns CellPoint.Zero.
	/// </summary>
	private CellPoint FindClosestCell(List<CellPoint> cellsToSearch, CellPoint targetCell)
	{
		CellPoint result = CellPoint.Zero;
		float closestDistance = 1E+08f;
		foreach (CellPoint cell in cellsToSearch)
		{
			float distance = (cell.x - targetCell.x) * (cell.x - targetCell.x) + (cell.y - targetCell.y) * (cell.y - targetCell.y);
			if (closestDistance > distance)
			{
				closestDistance = distance;
				result = cell;
			}
		}
		return result;
	}

	/// <summary>
	/// Spreads a Marker over the clone through chains of walkers of any type. It rescans the whole
	/// board until no new cell is marked. It returns false as soon as any marked cell touches a
	/// free cell or a teleporter, and true only when the whole connected walker group has no exit.
	/// </summary>
	private bool IsWalkingBlocked(CellPoint p)
	{
		PieceType[,] markedMatrix = (PieceType[,])m_logicMatrix.Clone();
		int width = 6;
		int height = 6;
		if (!UnitTestDetector.IsRunningFromNUnit)
		{
			width = m_gameBoardSettings.FieldWidth;
			height = m_gameBoardSettings.FieldHeight;
		}
		bool markedNewCell = true;
		markedMatrix[p.x, p.y] = PieceType.Marker;
		while (markedNewCell)
		{
			markedNewCell = false;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					if (markedMatrix[i, j] != PieceType.Marker)
					{
						continue;
					}
					if (i > 0)
					{
						PieceType leftType = markedMatrix[i - 1, j];
						PieceBehaviour leftBehaviour = PieceFactory.Instance.GetPieceAsPiece(leftType).Behaviour;
						if (leftType == PieceType.Free || leftBehaviour == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (leftBehaviour == PieceBehaviour.Walking)
						{
							markedMatrix[i - 1, j] = PieceType.Marker;
							markedNewCell = true;
						}
					}
					if (j > 0)
					{
						PieceType belowType = markedMatrix[i, j - 1];
						PieceBehaviour belowBehaviour = PieceFactory.Instance.GetPieceAsPiece(belowType).Behaviour;
						if (belowType == PieceType.Free || belowBehaviour == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (belowBehaviour == PieceBehaviour.Walking)
						{
							markedMatrix[i, j - 1] = PieceType.Marker;
							markedNewCell = true;
						}
					}
					if (i < width - 1)
					{
						PieceType rightType = markedMatrix[i + 1, j];
						PieceBehaviour rightBehaviour = PieceFactory.Instance.GetPieceAsPiece(rightType).Behaviour;
						if (rightType == PieceType.Free || rightBehaviour == PieceBehaviour.Teleporting)
						{
							return false;
						}
						if (rightBehaviour == PieceBehaviour.Walking)
						{
							markedMatrix[i + 1, j] = PieceType.Marker;
							markedNewCell = true;
						}
					}
					if (j >= height - 1)
					{
						continue;
					}
					PieceType aboveType = markedMatrix[i, j + 1];
					PieceBehaviour aboveBehaviour = PieceFactory.Instance.GetPieceAsPiece(aboveType).Behaviour;
					if (aboveType == PieceType.Free || aboveBehaviour == PieceBehaviour.Teleporting)
					{
						return false;
					}
					if (aboveBehaviour == PieceBehaviour.Walking)
					{
						markedMatrix[i, j + 1] = PieceType.Marker;
						markedNewCell = true;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True if at least one cell on the board passes IsCanUseSawAtCell. Null arguments fall back to
	/// the board's clones.
	/// </summary>
	public bool IsPlayerCanUseSaw(PieceType[,] matrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		CellModifierType[,] modifierTypes = modifiersMatrix ?? m_gameBoard.GetModifiersMatrixClone();
		Dictionary<object, PieceSoul> pieceSouls = souls ?? m_gameBoard.GetSoulsDictionaryClone();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (IsCanUseSawAtCell(new CellPoint(i, j), pieceTypes, modifierTypes, pieceSouls))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only free cells without fog are tried as crystal targets, and the answers go through the
	/// per-point crystal cache.
	/// </summary>
	public bool IsPlayerCanUseCrystal(PieceType[,] matrix, CellModifierType[,] modifiersMatrix)
	{
		PieceType[,] pieceTypes = matrix ?? m_gameBoard.GetLogicMatrixClone();
		CellModifierType[,] modifierTypes = modifiersMatrix ?? m_gameBoard.GetModifiersMatrixClone();
		List<CellPoint> freeCells = new List<CellPoint>();
		for (int i = 0; i < pieceTypes.GetLength(0); i++)
		{
			for (int j = 0; j < pieceTypes.GetLength(1); j++)
			{
				if (modifierTypes[i, j].Has(CellModifierType.FogOfWar))
				{
					continue;
				}
				if (pieceTypes[i, j] == PieceType.Free)
				{
					freeCells.Add(new CellPoint(i, j));
				}
			}
		}
		foreach (CellPoint freeCell in freeCells)
		{
			if (IsCanMatchUsingCrystalAtPoint(freeCell, pieceTypes, modifierTypes))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Prints rows from the highest y down to y = 0, so y grows upward. Each cell is abbreviated
	/// and padded to three characters.
	/// </summary>
	public static string GetStringMatrix<T>(T[,] matrix, string title = "")
	{
		T[,] cells = matrix;
		StringBuilder stringBuilder = new StringBuilder();
		if (title != string.Empty)
		{
			stringBuilder.Append("==================\n");
			stringBuilder.Append(title);
			stringBuilder.Append("\n");
		}
		stringBuilder.Append("==================");
		for (int row = cells.GetLength(1) - 1; row >= 0; row--)
		{
			stringBuilder.Append("\n");
			for (int i = 0; i < cells.GetLength(0); i++)
			{
				T cell = cells[i, row];
				stringBuilder.Append(PieceTypeUtils.RestoreAbbreviationFromPieceName(cell.ToString()).PadRight(3));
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

	/// <summary>
	/// A fogged cell always accepts a saw, because the saw clears the fog. Walls, free cells,
	/// saw-resistant pieces and pieces with a cargo soul do not.
	/// </summary>
	public static bool IsCanUseSawAtCell(CellPoint p, PieceType[,] matrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
	{
		bool result = true;
		if (modifiersMatrix[p.x, p.y].Has(CellModifierType.FogOfWar))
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
				PieceSoul soul;
				if (souls.TryGetValue(p, out soul))
				{
					if (soul.GetType() == typeof(PieceWithCargoSoul))
					{
						result = false;
					}
				}
			}
		}
		return result;
	}
}
