/*
 * Shows a queued text bubble on the map and applies the configured close effects once the bubble
 * has finished hiding. Show builds the bubble definition from the configured texts and hooks the
 * dialog's end-of-hide event. Starting from that event, the close steps run after a further 0.3 s
 * interval: every listed flag is set to true, a forced FSM transition is requested unless the
 * target is FsmState.None, and the close event fires. State, Texts and
 * ForceTransitionsToStateOnClose expose the configuration to other code.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

using Config;

[System.Serializable]
public class MapBober : MonoBehaviour, IMapBober
{
    [System.Serializable]
    public class CloseEvent : UnityEvent<MapBober> { }

    [SerializeField] private FsmState m_state;
    [SerializeField] private List<string> m_texts = null;

    [SerializeField] private List<string> m_flagsToSetOnClose = null;
    [SerializeField] private FsmState m_forceTransitionsToStateOnClose;

    [FormerlySerializedAs("onClose")]
    [SerializeField]
    private CloseEvent m_onClose = new CloseEvent();

    private CloseEvent OnClose { get { return m_onClose; } set { m_onClose = value; } }

    public FsmState State
    {
        get { return m_state; }
    }

    public FsmState ForceTransitionsToStateOnClose
    {
        get { return m_forceTransitionsToStateOnClose; }
    }

    public List<string> Texts
    {
        get { return m_texts; }
    }

    /// <summary>
    /// Builds the same 0.3 s delayed close sequence that Show attaches to the bubble's hide
    /// callback.
    /// </summary>
    void bur()
    {
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.3f);
        seq.AppendCallback(() =>
        {
            if (m_flagsToSetOnClose != null)
            {
                foreach (string flag in m_flagsToSetOnClose)
                {
                    FsmController.Instance.SetFlag(flag, true);
                }
            }

            // FsmState.None stands for no forced transition, so no event is raised for it.
            if (m_forceTransitionsToStateOnClose != FsmState.None)
            {
                EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent() { State = m_forceTransitionsToStateOnClose });
            }

            if (m_onClose != null)
            {
                // The close event passes null instead of this component, so listeners get no
                // reference to the bober from the argument.
                m_onClose.Invoke(null);
            }
        });
    }

    public void Show()
    {
        var def = new TextBoberDef();
        // A null m_texts makes this foreach throw. m_flagsToSetOnClose, by contrast, is
        // null-checked before use.
        foreach (string text in m_texts)
        {
            // Only strings that start with Localizator.MACROS_START are looked up as localization
            // keys; any other string is queued exactly as written.
            def.AddTextToQueue(text.StartsWith(Localizator.MACROS_START) ? Localizator.Instance.Get(text) : text);
        }

        def.CloseDelay = 0.8f;
        var bober = TextBober.CreateAndShow(def);

        // The close effects wait for the end of the hide animation plus 0.3 s, so flags and
        // transitions change only after the bubble has gone.
        bober.AddCallbackOnEvent(DialogState.EndHideAnimation, () =>
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(0.3f);
            seq.AppendCallback(() =>
            {
                if (m_flagsToSetOnClose != null)
                {
                    foreach (string flag in m_flagsToSetOnClose)
                    {
                        FsmController.Instance.SetFlag(flag, true);
                    }
                }

                if (m_forceTransitionsToStateOnClose != FsmState.None)
                {
                    EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent() { State = m_forceTransitionsToStateOnClose });
                }

                if (m_onClose != null)
                {
                    m_onClose.Invoke(null);
                }
            });
        });
    }


}
