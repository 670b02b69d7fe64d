/*
 * Data for one level-completed moves bonus: start, move point, target, amount, and whether it
 * comes last.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


public class BonusForMovesLimitCounterDef
{
	public CurrencyType CurrencyType;
	public int Amount;
	public Transform StartTransform;
	public Vector3 MovePosition;
	public Transform TargetTransform;
	public bool IsLastBonus;
}
