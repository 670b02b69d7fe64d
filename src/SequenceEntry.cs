/*
 * Serializable pairing of a piece type with a PieceSoul, without behaviour.
 */
using System;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class SequenceEntry
{
	[SerializeField] public PieceType PieceType;
	public PieceSoul PieceSoul;
}
