/*
 * Three zoom levels, Normal, Max and Min, after None at zero.
 */
using UnityEngine;

public enum MapZoom
{
	None,
	Normal,
	Max,
	Min
}
