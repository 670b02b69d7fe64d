/*
 * Enum of None, Show and Hide; unset fields default to None.
 */
using UnityEngine;

public enum AnimationCellTypeEnum
{
	None,
	Show,
	Hide
}
