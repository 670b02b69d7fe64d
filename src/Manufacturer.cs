/*
 * Event pairing a manufacturer type with a state, plus an empty component.
 */
using Sellevo.Core;
using UnityEngine;

public class ChangeManufacturerState : GameEvent
{
	public ManufacturerType	Type;
 	public ManufacturerState State;
}
public class Manufacturer : MonoBehaviour 
{ 
}
