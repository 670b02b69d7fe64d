using System;

/// <summary>
/// Holds while the object named in the state (the part before ':') is in that state.
/// Built by FsmTransition from its serialized m_conditionStates list.
/// </summary>
[Obsolete]
public class FsmTransitionConditionState : IFsmTransitionCondition
{
    private readonly FsmState m_state;

    public FsmTransitionConditionState(FsmState state)
    {
        m_state = state;
    }

    public bool Check()
    {
        FsmState current = FsmController.Instance.GetStateOfObject(m_state.GetObjectName());
        return !ReferenceEquals(current, null) && current == m_state;
    }

    public string GetDescription()
    {
        return "state " + m_state;
    }
}
