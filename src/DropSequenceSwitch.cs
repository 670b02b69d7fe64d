/*
 * Value struct of two ints, Move and Lenght, both defaulting to zero.
 */
using UnityEngine;

public struct DropSequenceSwitch
{
    public int Move;
    public int Lenght;
}
