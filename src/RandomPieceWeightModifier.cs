/*
 * Pairs a PieceType with a float Coef; the default is None with 0.
 */
using UnityEngine;

public struct RandomPieceWeightModifier
{
    public PieceType PieceType;
    public float Coef;
}
