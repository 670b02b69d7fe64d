using System.Collections.Generic;

/// <summary>
/// Record of one resolved match step.
/// </summary>
public class MatchStepDef
{
	/// <summary>
	/// matched piece
	/// </summary>
	public PieceType newPiece;

	/// <summary>
	/// dropped piece
	/// </summary>
	public PieceType droppedPiece;

	/// <summary>
	/// dropped piece
	/// </summary>
	public PieceSoul droppedPieceSoul;

	/// <summary>
	/// Key - cell position, Value - piece soul
	/// </summary>
	public Dictionary<CellPoint, PieceSoul> matchedPieces;

	/// <summary>
	/// Bonuses created by this match.
	/// </summary>
	public List<BonusDef> spawnedBonuses;

	/// <summary>
	/// Cell, where match was accepted
	/// </summary>
	public CellPoint matchPoint;

	// how many score given in this step
	public int EarnedScore;

	public bool IsKomboMatch;
	public bool IsSuperMatch;
}
