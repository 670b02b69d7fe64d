/*
 * Adds ShowEffects to the type-1 setters but does not inherit that interface.
 */
using UnityEngine;

public interface IObjectGraphicsType2
{
    void SetGraphicsFixed(FsmState state, bool animated);
    void SetGraphicsBroken(FsmState state, bool animated);
    void ShowEffects();
}
