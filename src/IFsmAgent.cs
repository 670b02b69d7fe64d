/*
 * Agent contract: apply a transition with a loading flag, or reset.
 */
using UnityEngine;

public interface IFsmAgent
{
    void ChangeState(bool isLoading, FsmTransition transition);
    void Reset();
}
