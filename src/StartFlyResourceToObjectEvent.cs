/*
 * GameEvent carrying start and end world positions, a Price list and a callback.
 */
using UnityEngine.Events;

public class StartFlyResourceToObjectEvent : GameEvent
{
    public UnityEngine.Vector3 StartPosition;
    public UnityEngine.Vector3 EndPosition;
    public System.Collections.Generic.List<Price> Prices;
    /// <summary>
    /// Stays null unless the sender assigns a delegate.
    /// </summary>
    public UnityAction OnComplete;
}
