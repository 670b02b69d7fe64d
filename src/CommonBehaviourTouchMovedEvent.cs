using UnityEngine;

/// <summary>
/// A touch moved (world position), sent by CommonBehaviour whatever object holds the touch.
/// </summary>
public class CommonBehaviourTouchMovedEvent : GameEvent
{
    public Vector3 TouchPosition;
}
