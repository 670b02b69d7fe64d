/*
 * Raised if Rave initialization has not called back within 13 seconds.
 */
using UnityEngine.Assertions;

public class RaveInitializationStuckEvent : GameEvent
{
}
