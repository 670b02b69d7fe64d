/*
 * An empty GameEvent subclass that holds no data of its own.
 */
using UnityEngine.Assertions;

public class RaveLogOutEvent : GameEvent 
{
}
