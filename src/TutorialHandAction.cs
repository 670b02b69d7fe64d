/*
 * Lists the tutorial hand actions; None is zero, so it is the enum's default value.
 */
using UnityEngine;

public enum TutorialHandAction
{
	None = 0,
	Kill = 1,
	Show = 2,
}
