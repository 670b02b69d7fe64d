/*
 * A field-less GameEvent whose type alone carries the signal.
 */
using UnityEngine.Assertions;

public class RaveLogInEvent : GameEvent 
{
}
