/*
 * Existence flag plus a lock count stored as ObscuredInt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public struct LockedLifeDef
{
	public bool IsLockedLifeExists;
	public ObscuredInt CountBeforeLock;
}
