/*
 * Base component for dialogs anchored to a point on the map. Subclasses override Show to fill a
 * DialogRebuildDef and pass it to CreateAndShow. CreateAndShow instantiates the dialog prefab and
 * wires the inspector OK and Cancel events into it. It then parents the dialog at the show point,
 * optionally scrolls the map there, and 0.1 s later raises ToggleMapDialogEvent with this
 * GameObject as owner. Other components compare that owner with their own objects to react to the
 * dialog's visibility.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

using Config;
using Sellevo.Core;

using Logger = Sellevo.Core.Logger;

[Serializable]
public class CancelEvent : UnityEvent<MapDialogDef> { }

[Serializable]
public class OkEvent : UnityEvent<MapDialogDef> { }

/// <summary>
/// Carries the dialog's owning GameObject and whether the dialog is visible. Listeners match on
/// Owner by reference.
/// </summary>
public class ToggleMapDialogEvent : GameEvent
{
    public GameObject Owner;
    public bool IsDialogVisible;
}

public class MapDialogDef : MonoBehaviour
{
    [SerializeField] private bool m_allowOnLoad = false;

    [SerializeField] private List<FsmState> m_affectedStates = null;

    [SerializeField] protected GameObject m_dialogPrefab = null;

    [SerializeField] protected GameObject m_showPoint = null;
    [SerializeField] protected string m_text = null;
    [SerializeField] protected bool m_scrollMap;
    /// <summary>
    /// Copied into DialogRebuildDef.DisableOnCancel by CreateAndShow.
    /// </summary>
    [SerializeField, Tooltip("Диалог нельзя будет закрыть кликом по бэку")] 
    protected bool m_disableOnCancel = false;

    [FormerlySerializedAs("onOk")]
    [SerializeField]
    private OkEvent m_onOk = new OkEvent();

    [FormerlySerializedAs("onCancel")]
    [SerializeField]
    private CancelEvent m_onCancel = new CancelEvent();

    /// <summary>
    /// Empty in the base class; each subclass builds its own definition and calls CreateAndShow.
    /// </summary>
    public virtual void Show()
    {
    }

    public OkEvent OnOk { get { return m_onOk; } set { m_onOk = value; } }
    public CancelEvent OnCancel { get { return m_onCancel; } set { m_onCancel = value; } }
    public List<FsmState> AffectedStates { get { return m_affectedStates; } }
    public bool AllowOnLoad { get { return m_allowOnLoad; } }

    public string Text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    void Start()
    {
        Logger.Assert(m_showPoint != null, "MapDialogDef::Start() - m_showPoint == null");
    }

    /// <summary>
    /// def is passed by ref, so the Owner and DisableOnCancel values set here are also visible to
    /// the caller's copy.
    /// </summary>
    public void CreateAndShow(ref DialogRebuildDef def)
    {
        // A missing show point is only logged; execution still continues to the parenting step
        // below, which reads m_showPoint.transform.
        if (!m_showPoint)
        {
            Logger.LogErrorFormat("m_showPoint null for: {0}", def.Text);
        }
        def.Owner            = gameObject;

        def.DisableOnCancel = m_disableOnCancel;

        var dialogGao = Instantiate(m_dialogPrefab);
        var dialog = dialogGao.GetComponentInChildren<DialogRebuild>();

        // Init receives the definition first, then the dialog's OnCancel and OnOk are replaced
        // with this component's inspector events, so both dialog and def owner share the same
        // event objects.
        dialog.Init(def);
        dialog.OnCancel = m_onCancel;
        dialog.OnOk = m_onOk;

        // позиционирование диалога
        dialogGao.transform.SetParent(m_showPoint.transform);
        // After reparenting, a zero local position puts the dialog exactly on the show point.
        dialogGao.transform.localPosition = Vector3.zero;

        if (m_scrollMap)
        {
            EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent()
            {
                Animated  = true, 
                Transform = m_showPoint.transform
            });
        }

        // The visibility event is raised on a 0.1 s delayed sequence, not in the same frame the
        // dialog is created.
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            EventDispatcher.Instance.Raise(new ToggleMapDialogEvent()
            {
                IsDialogVisible = true,
                Owner = gameObject
            });
        });
    }
}
