using DG.Tweening;
using UnityEngine;

/// <summary>
/// John's helicopter on the helicopter piece: its state (waiting, active, asleep...) and an
/// optional hop when it becomes active.
/// </summary>
public class Helicopter : MonoBehaviour
{
    private HelicopterState m_state = HelicopterState.None;
    private bool m_canAnimateJump;

    public HelicopterState State
    {
        get { return m_state; }
    }

    public bool CanAnimateJump
    {
        get { return m_canAnimateJump; }
        set { m_canAnimateJump = value; }
    }

    public void SetState(HelicopterState state)
    {
        m_state = state;
        var animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(state.ToString());
        }

        if (m_canAnimateJump && (state == HelicopterState.Active || state == HelicopterState.ActiveAfterSleep))
        {
            m_canAnimateJump = false;
            transform.DOLocalJump(transform.localPosition, 20f, 1, 0.4f, false);
        }
    }
}
