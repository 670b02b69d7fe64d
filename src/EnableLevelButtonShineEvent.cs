/*
 * Event carrying one flag that MapButtonShine uses to show or hide itself.
 */
using Sellevo.Core;
using UnityEngine;

public class EnableLevelButtonShineEvent : GameEvent
{
	public bool isEnabled;
}
