using UnityEngine;

/// <summary>
/// Graphics of a quest object with a broken and a fixed look. Fixing it live zooms in and runs the
/// spin effect, swapping the looks mid-spin and forcing the object's "Rebuilded" state when the
/// spin ends.
/// </summary>
public class ObjectGraphicsType1 : ObjectGraphics, IObjectGraphicsType1
{
    private const string REBUILDED_STATE = "Rebuilded";

    [SerializeField, Header("Sprites")] protected GameObject m_broken;
    [SerializeField] protected GameObject m_fixed;
    [SerializeField, Header("Effects")] protected SpinEffect2 m_spinEffect;

    protected FsmObject m_fsmObject;

    protected override void Start()
    {
        base.Start();
        m_fsmObject = GetComponent<FsmObject>();
    }

    public virtual void SetGraphicsFixed(FsmState state, bool animated)
    {
        if (!animated)
        {
            ShowFixed(true);
            return;
        }

        StartZoom();
        string objectName = state.GetObjectName();
        m_spinEffect.Run(delegate
        {
        }, delegate
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(objectName, REBUILDED_STATE)
            });
        }, delegate
        {
            ShowFixed(true);
        });
    }

    public virtual void SetGraphicsBroken(FsmState state, bool animated)
    {
        ShowFixed(false);
    }

    private void ShowFixed(bool isFixed)
    {
        if (m_broken != null)
        {
            m_broken.SetActive(!isFixed);
        }

        if (m_fixed != null)
        {
            m_fixed.SetActive(isFixed);
        }
    }
}
