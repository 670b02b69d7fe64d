/*
 * Read-only FsmState property plus a parameterless Show call.
 */
using UnityEngine;

public interface IMapBober
{
    FsmState State { get; }
    void Show();
}
