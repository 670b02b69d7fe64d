/*
 * A GameEvent whose only payload is the Error string.
 */
using UnityEngine.Assertions;

public class RaveLogInErrorEvent : GameEvent 
{
	public string Error;
}
