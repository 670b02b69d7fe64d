/*
 * Sends one step request to the FSM controller, as a click handler.
 */
using UnityEngine;

public class FsmSandbox : MonoBehaviour
{
    public void OnStepClick()
    {
        EventDispatcher.Instance.Raise(new FsmTransitionStepEvent());
    }
}
