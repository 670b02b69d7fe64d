/*
 * Picks piece types at random from a weight table that Awake copies from game data. Weights are
 * sorted heaviest first and totalled in Start and again after ApplyCustomWeights; a draw picks a
 * number within the total and walks the running sums. GenerateWinSequenceOfRandomPieces builds a
 * mix of small pieces and bonus objects, and ParseSpawnSequence turns a text script of
 * abbreviations and $R(...) operators into piece types. Default draws use m_totalWeight, which
 * stays zero until Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Automator;
using Sellevo.Core;
using Logger = Sellevo.Core.Logger;

public class RandomPiece : MonoBehaviour
{
	/// <summary>
	/// Win sequences get 1 to BONUS_COUNT bonus objects and at least RANDOM_A_COUNT copies of an A
	/// target piece or RANDOM_B_COUNT copies of B1.
	/// </summary>
	private const int BONUS_COUNT = 2;
	private const int RANDOM_A_COUNT = 2;
	private const int RANDOM_B_COUNT = 3;

	private List<RandomPieceWeight> m_weights;
	/// <summary>
	/// Refreshed only by SortWeights, so it matches m_weights only after Start or
	/// ApplyCustomWeights.
	/// </summary>
	private int m_totalWeight;

	public List<RandomPieceWeight> Weights{
		get{ return m_weights; }
		set { m_weights = value; }
	}

	private void Awake()
	{
		// Copies into a new array of structs so that later weight edits leave GameData unchanged.
		var originalData = new RandomPieceWeight[GameData.Instanse.RandomPieceWeightDatas.Count];
		GameData.Instanse.RandomPieceWeightDatas.CopyTo(originalData);
		m_weights = originalData.ToList();
	}

	/// <summary>
	/// Custom weights must come with their own total; customTotalWeight alone is ignored. Example:
	/// weights 5, 3, 2 with total 10 and a draw of 7 give running sums 5 then 8, so the second type
	/// is chosen.
	/// </summary>
	public PieceType GetRandomPieceType(int customTotalWeight = 0, List<RandomPieceWeight> customWeights = null)
	{
		var originalWeights = customWeights ?? m_weights;
		var totalWeight = customWeights != null ? customTotalWeight : this.m_totalWeight;

		var randOre = RandomUtils.IntRange(1, totalWeight + 1);

		var sum = 0;
		foreach(var weight in originalWeights)
		{
			sum += weight.Weight;
			if (sum >= randOre)
			{
				return weight.PieceType;
			}
		}
		// Reached when the draw exceeds the summed weights, for example if the list is empty.
		throw new System.IndexOutOfRangeException("GetRandomPieceType failed");
	}

	// NO Saw, Crystal and Helicopter
	public PieceType GetRandomPieceTypeForFillGameBoard()
	{
		// Redraws until the result is none of the three excluded types, so the remaining types
		// keep their relative odds.
		var randomPieceType = PieceType.None;
		do {
			randomPieceType = this.GetRandomPieceType();
		} while(randomPieceType == PieceType.Saw
			|| randomPieceType == PieceType.Crystal
			|| randomPieceType == PieceType.Helicopter);

		return randomPieceType;
	}

	public void Start()
	{
		// Sorting here, after Awake's copy, sets the total used by default draws.
		SortWeights();
	}



	private List<PieceType> GenerateSequenceOfRandomPieces(int count, int customTotalWeight = 0, List<RandomPieceWeight> customWeights = null)
	{
		var pieces = new List<PieceType>();
		for (int i = 0; i < count; i++)
		{
			var pieceType = this.GetRandomPieceType(customTotalWeight, customWeights);
			pieces.Add(pieceType);
		}

		return pieces;
	}

	public List<PieceType> GenerateWinSequenceOfRandomPieces()
	{
		// The second underscore-separated part of the build mission's name names the target piece;
		// with no mission, A3 is used.
		var missionPieceFeature = GameManager.Instance.MissionController.GetCurrentBuildMission();
		var maxPiece = missionPieceFeature != null
			? EnumUtils.ParseEnum<PieceType>(missionPieceFeature.Name.Split('_')[1]) : PieceType.A3;

		// B1 stays B1; any other type above A3 counts as A3 (the top of the random pieces below).
		maxPiece = maxPiece == PieceType.B1 || maxPiece <= PieceType.A3 ? maxPiece : PieceType.A3;

		// Unity's integer Random.Range excludes its upper bound, so this gives 1 or 2 bonuses.
		var bonusCount = UnityEngine.Random.Range(1, BONUS_COUNT + 1);
		// The other moves get ordinary pieces; for example, 10 instant moves and 2 bonuses leave
		// 8.
		var randomCount = (int)GameData.Instanse.InstantMovesCount - bonusCount;

		var gameObjectsWeights = new List<RandomPieceWeight>
		{
			new RandomPieceWeight { PieceType = PieceType.Crystal, 		Weight = 2000 },
			new RandomPieceWeight { PieceType = PieceType.Saw, 			Weight = 1000 },
			new RandomPieceWeight { PieceType = PieceType.Helicopter, 	Weight = 1000 },
		};

		var allowedRandomPieces = new List<RandomPieceWeight>
		{
			new RandomPieceWeight { PieceType = PieceType.A1, Weight = 1000 },
			new RandomPieceWeight { PieceType = PieceType.A2, Weight = 1000 },
			new RandomPieceWeight { PieceType = PieceType.A3, Weight = 1000 },
		};

		if (maxPiece == PieceType.B1)
		{
			allowedRandomPieces.Add(new RandomPieceWeight { PieceType = PieceType.B1, Weight = 1000 });
		}
		else
		{
			// Drops types above maxPiece, and i-- keeps the index on the element that shifted into
			// the removed slot. Example: maxPiece A2 leaves A1 and A2.
			for (int i = 0; i < allowedRandomPieces.Count; i++)
			{
				var random = allowedRandomPieces[i];
				if (random.PieceType <= maxPiece) continue;
				allowedRandomPieces.Remove(random);
				i--;
			}
		}

		// generate pieces
		var randomPieces = GenerateSequenceOfRandomPieces(randomCount,
			allowedRandomPieces.Sum(w => w.Weight), allowedRandomPieces);

		// get bonus
		var bonus = GenerateSequenceOfRandomPieces(bonusCount, gameObjectsWeights.Sum(w => w.Weight), gameObjectsWeights);

		// If the target piece appears too few times, the first non-target entries are overwritten;
		// for example, 0 found of 2 needed replaces two entries.
		var maxItemsCount = randomPieces.FindAll(type => type == maxPiece).Count;
		var minItemsCount = maxPiece == PieceType.B1 ? RANDOM_B_COUNT : RANDOM_A_COUNT;
		if (maxItemsCount < minItemsCount)
		{
			for (int i = maxItemsCount; i < minItemsCount; i++)
			{
				var index1 = randomPieces.FindIndex(type => type != maxPiece);
				randomPieces[index1] = maxPiece;
			}
		}
		// sum
		randomPieces.AddRange(bonus);
		// swap some pieces
		randomPieces = randomPieces.Shuffle();
		// Bonuses are appended after the top-up so they are never overwritten, and the shuffle
		// then mixes them in.
		return randomPieces;
	}

	/// <summary>
	/// Splits the input on spaces, except that from a '$' up to the closing ')' counts as one
	/// token. Plain tokens are piece abbreviations. A failure inside a $ token is logged and
	/// returned in error while the other tokens continue.
	/// </summary>
	public List<PieceType> ParseSpawnSequence(string input, out string error)
	{
		error = null;

		// Bot playing and path-generation modes fix the random seed so runs can be repeated.
		if (Bot.Instance.Mode == BotMode.Playing || Bot.Instance.Mode == BotMode.PathGenerate)
		{
			RandomUtils.SetSeedForTesting();
		}

		// A double space empties the whole input, so the result is empty and error is set.
		if (input.Contains("  "))
		{
			var message = "ParseSpawnSequence error: double space detected";
			Logger.LogError(message);
			input = string.Empty;
			error = message;
		}

		var strItems = new List<string>();
		var tempItem = string.Empty;

		var isRandomOperatorStarted = false;
		foreach (var c in input)
		{
			if (c == ' ' && string.IsNullOrEmpty(tempItem))
			{
				continue;
			}

			if (c == '$') {
				isRandomOperatorStarted = true;
			}
			// The closing character is appended before trimming, so a $ token keeps its ')'.
			if ((c == ' ' && !isRandomOperatorStarted) || (c == ')' && isRandomOperatorStarted))
			{
				tempItem += c;
				strItems.Add(tempItem.Trim());
				tempItem = string.Empty;
				isRandomOperatorStarted = false;
			}
			else
			{
				tempItem += c;
			}
		}
		if (tempItem != string.Empty)
		{
			strItems.Add(tempItem.Trim());
		}

		// R5 matches $R(min-max), R6 matches $R(n), and the x: forms add a per-type weight
		// multiplier after each comma.
		var regexR5 = new Regex(@"\$R\([0-9]*-[0-9]*\)");
		var regexR6 = new Regex(@"\$R\([0-9]*\)");
		var regex5x50 = new Regex(@"\$R\([0-9]*-[0-9]*,.*x:.*\)");
		var regex6x50 = new Regex(@"\$R\([0-9]*,.*x:.*\)");

		var outputSequence = new List<PieceType>();
		foreach (var s in strItems)
		{
			if (s.StartsWith("$"))
			{
				try
				{
					List<PieceType> items;
					if (regexR5.IsMatch(s))
					{
						var valuesString = s.Replace("$R(", string.Empty).Replace(")", string.Empty);
						var items2 = valuesString.Split('-');
						var start = int.Parse(items2[0]);
						var end = int.Parse(items2[1]);
						// Count is drawn inclusively from start to end, so $R(2-4) yields 2, 3 or
						// 4 pieces from the default weights.
						var count = RandomUtils.IntRangeInclusive(start, end);
						items = this.GenerateSequenceOfRandomPieces(count);
					}
					else if (regexR6.IsMatch(s))
					{
						var valuesString = s.Replace("$R(", string.Empty).Replace(")", string.Empty);
						var count = int.Parse(valuesString);
						items = this.GenerateSequenceOfRandomPieces(count);
					}
					else if (regex5x50.IsMatch(s) || regex6x50.IsMatch(s))
					{
						// Spaces are removed, then each comma-separated part after the first is
						// read as an abbreviation, x:, and a coefficient parsed with invariant
						// culture.
						var valuesString = s.Replace("$R(", string.Empty)
							.Replace(")", string.Empty).Replace(" ", string.Empty);
						var items2 = valuesString.Split(',');

						int start, end;
						var items1 = items2[0].Split('-');
						if (items1.Count() == 1)
						{
							start = int.Parse(items1[0]);
							end = start;
						}
						else
						{
							start = int.Parse(items1[0]);
							end = int.Parse(items1[1]);
						}

						var count = RandomUtils.IntRangeInclusive(start, end);

						// Works on a copy so m_weights is unchanged; the entries are structs, so
						// each edit is written back into its list slot.
						var originalWeights = this.m_weights.ToList();

						for (int a = 1; a < items2.Count(); a++)
						{
							var item = items2[a];
							var parts = item.Split(new[] { "x:" }, StringSplitOptions.RemoveEmptyEntries);
							var abbreviation = parts[0];
							var pieceName = PieceTypeUtils.RestorePieceNameFromAbbreviation(abbreviation);
							var pieceType = EnumUtils.ParseEnum<PieceType>(pieceName);
							var coef = float.Parse(parts[1], CultureInfo.InvariantCulture);

							for (int w = 0; w < originalWeights.Count; w++)
							{
								var weight = originalWeights[w];
								if (weight.PieceType != pieceType) continue;
								// Truncating cast: weight 1000 times 0.25 gives 250, and a
								// coefficient of 0 gives 0, which the next loop removes.
								weight.Weight = (int) (weight.Weight * coef);
								originalWeights[w] = weight;
								break;
							}

							for (int w = originalWeights.Count - 1; w >= 0; w--)
							{
								if (originalWeights[w].Weight == 0)
								{
									originalWeights.RemoveAt(w);
								}
							}
						}

						// Re-sorted heaviest first and re-totalled, since the draw needs the sum
						// of exactly these weights.
						originalWeights.Sort();
						var totalWeight = originalWeights.Sum(w => w.Weight);
						items = this.GenerateSequenceOfRandomPieces(count, totalWeight, originalWeights);
					}
					else
					{
						// Caught below, so an unknown operator only logs and sets error.
						throw new Exception("Unknown operator");
					}

					if (items != null && items.Count > 0)
					{
						foreach (var item in items)
						{
							outputSequence.Add(item);
						}
					}
				}
				catch (Exception e)
				{
					Logger.LogErrorFormat("Can't parse pieceDropSequence: '{0}': {1}", s, e.Message);
					error = e.Message;
				}
			}
			else
			{
				// This runs outside the try, so an unknown abbreviation throws to the caller.
				var pieceName = PieceTypeUtils.RestorePieceNameFromAbbreviation(s);
				var pieceType = EnumUtils.ParseEnum<PieceType>(pieceName);
				outputSequence.Add(pieceType);
			}
		}

		return outputSequence;
	}

	/// <summary>
	/// A coefficient below 0.000001 removes the type; otherwise its weight is scaled with
	/// truncation. Types not in the table are skipped, and SortWeights then restores the order and
	/// total.
	/// </summary>
	public void ApplyCustomWeights(RandomPieceWeightModifier[] customWeights)
	{
		if (customWeights == null) return;

		foreach(var weightModifier in customWeights) {
			for (int i = this.m_weights.Count - 1; i >= 0; i--) {
				if (this.m_weights[i].PieceType == weightModifier.PieceType) {
					var weight = this.m_weights[i];
					if (weightModifier.Coef < 0.000001f) // 0
					{
						this.m_weights.RemoveAt(i);
						break;
					}

					weight.Weight = (int) (weight.Weight * weightModifier.Coef);
					this.m_weights[i] = weight;
					break;
				}
			}
		}
		SortWeights();
	}

	/// <summary>
	/// Sorts heaviest first through RandomPieceWeight.CompareTo, then recomputes the total used by
	/// default draws.
	/// </summary>
	void SortWeights()
	{
		this.m_weights.Sort();
		this.m_totalWeight = this.m_weights.Sum(w => w.Weight);
	}
}
