/*
 * Raised once Rave is initialized and the Main or Map scene is active.
 */
using UnityEngine.Assertions;

public class RaveInitializedEvent : GameEvent 
{
}
