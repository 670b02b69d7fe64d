/*
 * High is 0 and Low 2, so ascending order sorts High first.
 */
using UnityEngine;

public enum ListnerPriority {
	High,
	Normal,
	Low
}
