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

    protected override void UpdateGraphics(FsmState newState, bool animated)
    {
        if (!ChangeGraphicsState(newState) || m_graphics == null)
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
