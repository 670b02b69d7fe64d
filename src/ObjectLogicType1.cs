using System;
using UnityEngine;

/// <summary>
/// Logic of a quest object drawn as broken or fixed (IObjectGraphicsType1): fixed from its
/// "Rebuilding" state on, where entering Rebuilding live plays the rebuild animation. The quest
/// starts with a dialog (m_stateQuestBubble) that falls back to a speech bubble
/// (m_stateQuestBober) when cancelled; the want-resources dialog's OK starts the rebuild.
/// </summary>
public class ObjectLogicType1 : MapFsmObject
{
    private const string REBUILDING_STATE = "Rebuilding";

    [SerializeField] protected FsmState m_stateQuestBubble = FsmState.None;
    [SerializeField] protected FsmState m_stateQuestBober = FsmState.None;

    protected IObjectGraphicsType1 m_graphics;

    protected virtual void Start()
    {
        m_graphics = GetComponent<IObjectGraphicsType1>();
    }

    protected override void UpdateGraphics(FsmState newState, bool animated)
    {
        if (!ChangeGraphicsState(newState) || m_graphics == null)
        {
            return;
        }

        if (IsFixedState(newState))
        {
            m_graphics.SetGraphicsFixed(newState, animated && newState.GetStateName() == REBUILDING_STATE);
        }
        else
        {
            m_graphics.SetGraphicsBroken(newState, animated);
        }
    }

    /// <summary>
    /// OK of the want-resources dialog (the price is paid by DialogRebuild): start rebuilding.
    /// </summary>
    public virtual void OnWantResourcesOk()
    {
        EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
        {
            State = new FsmState(m_fsmObject.Name, REBUILDING_STATE)
        });
    }

    public virtual void OnWantResourcesCancel()
    {
        if (m_fsmObject.CurrentState == m_stateQuestBubble)
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = m_stateQuestBober
            });
        }
        else
        {
            HighlightLevelsForCurrentStateIfExists(true, false);
        }
    }

    /// <summary>
    /// States from the object's Rebuilding state on (in its FsmState enum order) show it fixed.
    /// </summary>
    protected bool IsFixedState(FsmState state)
    {
        Type enumType = Type.GetType("FsmState" + state.GetObjectName());
        if (enumType == null || !enumType.IsEnum || !Enum.IsDefined(enumType, REBUILDING_STATE))
        {
            return state.GetStateName() == REBUILDING_STATE;
        }

        int rebuilding = (int)Enum.Parse(enumType, REBUILDING_STATE);
        return state.ToEnumInt() >= rebuilding;
    }
}
