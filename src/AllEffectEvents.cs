/*
 * Declares event payloads derived from GameEvent for respawn setup, piece levitation, bag
 * placement and chest opening. The data-carrying events hold fields for their receivers, while the
 * empty classes signal a moment by their type alone.
 */
using UnityEngine;

public class RespawnSetSpawnSequence : GameEvent
{
	public string FirstDropSequence;
	public string SecondDropSequence;
	public DropSequenceSwitch[] SequenceSwitch;
	public RandomPieceWeightModifier[] CustomDropWeights;
}

public class RespawnSetNoneEvent : GameEvent
{
	public bool PreserveQueue;
	public System.Collections.Generic.Dictionary<object, PieceSoul> Souls;

	/// <summary>
	/// Stores the caller's dictionary reference as given, without copying it or checking it for
	/// null.
	/// </summary>
	public RespawnSetNoneEvent(bool preserveQueue, System.Collections.Generic.Dictionary<object, PieceSoul> souls)
	{
		PreserveQueue = preserveQueue;
		Souls = souls;
	}
}

public class LevitatePieceEvent : GameEvent
{
	public PieceType PieceType;
	public int PieceSkin;
	public Vector3 Pos;
	public CellPoint Point;
}

public class StartPieceLevitation : GameEvent
{
}

public class EndPieceLevitation : GameEvent
{
}

public class ForcePlaceFlyingPiece : GameEvent
{
}

public class PlacePieceToBagEvent : GameEvent
{
	public PieceType PieceType;
	/// <summary>
	/// Defaults to one piece unless the raiser sets another value.
	/// </summary>
	public int Count = 1;
}

public class OpenChestStartEvent : GameEvent
{
}

public class OpenChestEndEvent : GameEvent
{
}
