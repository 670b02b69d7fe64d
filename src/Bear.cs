/*
 * A Manufacturer subtype that declares no members of its own.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Bear : Manufacturer
{
}
