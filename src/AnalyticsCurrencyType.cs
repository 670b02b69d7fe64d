/*
 * Defines three analytics currency kinds, pinned to the integer values zero through two.
 */
using UnityEngine;

public enum AnalyticsCurrencyType
{
	hard = 0,
	soft = 1,
	boost = 2,
}
