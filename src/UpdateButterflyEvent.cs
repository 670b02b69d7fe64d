using UnityEngine;

/// <summary>
/// Moves the board's butterfly to a position.
/// </summary>
public class UpdateButterflyEvent : GameEvent
{
    public Vector2 Position;
}
