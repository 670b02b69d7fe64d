/*
 * GameEvent with the same payload shape as StartFlyResourceToObjectEvent, but with Transform
 * endpoints instead of Vector3 positions.
 */
using UnityEngine.Events;

public class StartFlyResourceUiToObjectEvent : GameEvent
{
    public UnityEngine.Transform Start;
    public UnityEngine.Transform End;
    public System.Collections.Generic.List<Price> Prices;
    public UnityEngine.Events.UnityAction OnComplete;
}
