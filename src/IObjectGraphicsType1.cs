/*
 * Fixed and broken graphics setters, each taking a state and animated flag.
 */
using UnityEngine;

public interface IObjectGraphicsType1
{
    void SetGraphicsFixed(FsmState state, bool animated);
    void SetGraphicsBroken(FsmState state, bool animated);
}
