/*
 * A GameEvent with no fields, so its type alone is the signal.
 */
using UnityEngine.Assertions;

public class RaveLogInCanceled : GameEvent 
{
}
