/*
 * Serializable pairing of a piece type with an integer weight, ordered so that sorting puts
 * heavier weights first.
 */
using System;
using UnityEngine;

[Serializable]
public struct RandomPieceWeight : IComparable<RandomPieceWeight>
{
    public PieceType PieceType;
    public int Weight;

    public int CompareTo(RandomPieceWeight other)
    {
        return other.Weight - this.Weight;
    }
}
