using UnityEngine;

/// <summary>
/// A bonus on the board was tapped at this position.
/// </summary>
public class ResourceCollectedByClickEvent : GameEvent
{
    public Vector2 Position;
}
