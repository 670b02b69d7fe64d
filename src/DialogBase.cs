using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The unit of the dialog stack (DialogsController). Every change of CurrentDialogState raises
/// DialogChangedStateEvent, on which the controller orders the stack, and then runs the callbacks set
/// for that state with SetCallbackOnEvent.
/// </summary>
public abstract class DialogBase : MonoBehaviour, IDialogSystem
{
    protected bool m_ignoreBackKey;

    private DialogState m_currentDialogState = DialogState.None;
    private readonly Dictionary<DialogState, List<UnityAction>> m_callbacks = new Dictionary<DialogState, List<UnityAction>>();
    // A close asked for before the dialog was displayed; it runs once the show has ended.
    private bool m_isCloseRequested;

    public DialogState CurrentDialogState
    {
        get { return m_currentDialogState; }
        set
        {
            m_currentDialogState = value;
            EventDispatcher.Instance.Raise(new DialogChangedStateEvent { Self = this });

            List<UnityAction> callbacks;
            if (m_callbacks.TryGetValue(value, out callbacks))
            {
                // A copy: a callback may add or remove callbacks of this state.
                foreach (UnityAction callback in callbacks.ToArray())
                {
                    callback();
                }
            }
        }
    }

    /// <summary>
    /// True keeps the back key from closing this dialog while it is the top one.
    /// </summary>
    public bool IgnoreBackKey
    {
        get { return m_ignoreBackKey; }
    }

    public abstract void StartShowAnimation();

    public abstract void StartHideAnimation();

    /// <summary>
    /// Sets the sorting order of the dialog's canvas; the controller gives dialog N the order N.
    /// </summary>
    public abstract void UpdateOrderInCanvas(int order);

    /// <summary>
    /// Asks the controller to hide the dialog. Before the dialog is displayed the close waits for the
    /// show to end; a dialog already hiding ignores it.
    /// </summary>
    public virtual void CloseDialog()
    {
        switch (m_currentDialogState)
        {
            case DialogState.None:
            case DialogState.Began:
            case DialogState.BeganWaiting:
            case DialogState.StartShowAnimation:
            case DialogState.EndShowAnimation:
                m_isCloseRequested = true;
                return;
            case DialogState.StartHideAnimation:
            case DialogState.StartHideAnimationWaiting:
            case DialogState.EndHideAnimation:
                return;
        }

        DialogsController.Instance.CloseDialog(this);
    }

    /// <summary>
    /// Called by the controller once the dialog has left the stack.
    /// </summary>
    public virtual void DestroyCurrentDialog()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Adds a callback run each time the dialog enters that state (several per state are kept).
    /// </summary>
    public void SetCallbackOnEvent(DialogState state, UnityAction callback)
    {
        List<UnityAction> callbacks;
        if (!m_callbacks.TryGetValue(state, out callbacks))
        {
            callbacks = new List<UnityAction>();
            m_callbacks.Add(state, callbacks);
        }
        callbacks.Add(callback);
    }

    public void RemoveAllCallbackAnEvent(DialogState state)
    {
        m_callbacks.Remove(state);
    }

    /// <summary>
    /// Ends the show: EndShowAnimation (the controller may start the next dialog), then Displayed, then a
    /// close asked for during the show.
    /// </summary>
    protected void EndShow()
    {
        CurrentDialogState = DialogState.EndShowAnimation;
        CurrentDialogState = DialogState.Displayed;

        if (m_isCloseRequested)
        {
            m_isCloseRequested = false;
            DialogsController.Instance.CloseDialog(this);
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
