using UnityEngine;

/// <summary>
/// Asks the BulbImage on the given counter to pulse (a reward icon has just reached it).
/// </summary>
public class BulbImageEvent : GameEvent
{
    public Transform ObjectForBulbAnimation;
}
