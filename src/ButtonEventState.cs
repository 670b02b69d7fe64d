/*
 * Up and Down states with None as the zero default.
 */
using UnityEngine;

public enum ButtonEventState
{
	None,
	Up,
	Down
}
