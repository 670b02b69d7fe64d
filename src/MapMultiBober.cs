/*
 * Plays a chain of text bubbles on the map, one per MultiBoberDef, and then applies the close
 * effects. Show builds one TextBoberDef per entry with localized texts, direction and bubble type.
 * It links the bubbles so that each one is created as the previous starts hiding, and runs
 * CallOnClose after the last one finishes hiding. CallOnClose waits 0.3 s, then sets the listed
 * flags, forces an FSM transition unless the state is None, and fires the close event with null.
 */
using DG.Tweening;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[System.Serializable]
public class MapMultiBober : MonoBehaviour, IMapBober
{
    [System.Serializable]
    public class CloseEvent : UnityEvent<MapBober> { }

    [SerializeField] private FsmState m_state;
    [SerializeField] private MultiBoberDef[] m_defs = null;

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

    /// <summary>
    /// The 0.3 s interval starts at the end of the last bubble's hide animation, so the effects
    /// apply only after the whole chain is gone.
    /// </summary>
    void CallOnClose()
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
    }

    public void Show()
    {
        var boberDefs = new List<TextBoberDef>();
        for (int i = 0; i < m_defs.Length; i++)
        {
            var src = m_defs[i];
            var def = new TextBoberDef();
            foreach (string text in src.Texts)
            {
                // Texts that start with Localizator.MACROS_START are treated as keys and
                // localized; others are queued unchanged.
                def.AddTextToQueue(text.StartsWith(Localizator.MACROS_START) ? Localizator.Instance.Get(text) : text);
            }

            def.Direction = src.Direction;
            def.BoberType = src.BoberType;

            boberDefs.Add(def);
        }

        // The loop stops at Count - 2 so that every bubble except the last gets a successor. Three
        // defs link 0 to 1 and 1 to 2, while a single def runs the loop zero times.
        for (int i = 0; i <= boberDefs.Count - 2; i++)
        {
            // The loop variable is copied because a C# for variable is shared across iterations.
            // Without the copy, every lambda would see its final value and show the wrong bubble.
            int index = i;
            boberDefs[index].AddCallbackByAction(DialogState.StartHideAnimation, () =>
            {
                // The next bubble appears when the previous one starts hiding, so consecutive
                // bubbles overlap during the hide animation.
                TextBober.CreateAndShow(boberDefs[index + 1]);
            });
        }

        // With an empty m_defs, index Count - 1 is -1 and the list throws
        // ArgumentOutOfRangeException before any bubble is shown.
        boberDefs[boberDefs.Count - 1].AddCallbackByAction(DialogState.EndHideAnimation, CallOnClose);

        TextBober.CreateAndShow(boberDefs[0]);

    }

}
