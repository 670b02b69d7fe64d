using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Logic of a quest object drawn through IObjectGraphicsType2: fixed in the states listed in
/// m_statesWithFixedGraphics (with effects when reached live), broken otherwise. m_stateDisabled is
/// where the quest ends; closing the final dialog releases the map blocker.
/// </summary>
public class ObjectLogicType2 : MapFsmObject
{
    [SerializeField] protected FsmState m_stateDisabled = FsmState.None;
    [SerializeField] protected List<FsmState> m_statesWithFixedGraphics = new List<FsmState>();

    protected IObjectGraphicsType2 m_graphics;

    protected virtual void Start()
    {
        m_graphics = GetComponent<IObjectGraphicsType2>();
    }

    public override void ChangeState(bool isLoading, FsmTransition transition)
    {
        FsmState newState = transition != null ? transition.StateTo : m_fsmObject.CurrentState;
        UpdateGraphics(newState, !isLoading);
        base.ChangeState(isLoading, transition);
    }

    protected virtual void UpdateGraphics(FsmState newState, bool animated)
    {
        if (m_currentGraphicsState == newState)
        {
            return;
        }

        m_currentGraphicsState = newState;
        if (m_graphics == null)
        {
            return;
        }

        if (m_statesWithFixedGraphics.Any(e => e == newState))
        {
            m_graphics.SetGraphicsFixed(newState, animated);
            if (animated)
            {
                m_graphics.ShowEffects();
            }
        }
        else
        {
            m_graphics.SetGraphicsBroken(newState, animated);
        }
    }

    protected override void RedrawCurrentState()
    {
        UpdateGraphics(m_fsmObject.CurrentState, true);
    }

    public FsmState GetCurrFsmState()
    {
        return m_fsmObject.CurrentState;
    }

    public virtual void OnRebuildedDlgCancel()
    {
        ReleaseBlocker();
    }

    protected void ReleaseBlocker()
    {
        EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
    }
}
