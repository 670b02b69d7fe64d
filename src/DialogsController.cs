/*
 * Keeps an ordered list of open dialogs, with the newest last, and lets at most one of them start
 * a show or hide animation at a time. Dialogs enter through AddDialogToStack and leave through
 * CloseDialog or the CloseLast methods. A dialog that cannot animate yet is parked in a waiting
 * state. Each DialogChangedStateEvent drives the rest: it names dialogs and sets their canvas
 * order, removes and destroys hidden ones, rescans for waiting dialogs, and creates, moves or
 * removes the one dimming backdrop shared by all open dialogs. A scene change discards the
 * instance together with its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

// Имя класса - Контролер диалогов.
// Основная задача класса: отдать команду какой диалог
// надо открыть или закрыть.
public class DialogsController
{
    /// <summary>
    /// Created lazily by Instance and cleared on each scene change, so every scene starts with a
    /// new controller and an empty list.
    /// </summary>
    private static DialogsController s_instance;
    /// <summary>
    /// The shared backdrop behind the dialogs, or null when none exists. Only CreateShadow sets it
    /// and only HideAnimationShadow clears it.
    /// </summary>
    private GameObject m_gameShadow;
    // Содержит стек диалов - какие диалоги сейчас в открытом состоянии.
    private List<DialogBase> m_dialogStack = new List<DialogBase>();
	// Constructor.
    public DialogsController()
    {
      LeakWatcher.Instance.Ctor(this);
      // Subscribing here means that any read of Instance is enough to start handling dialog state
      // changes.
      this.SubscribeEvents();
    }

    ~DialogsController()
    {
      LeakWatcher.Instance.Dtor(this);
    }
    public static DialogsController Instance
    {
        get
        {
            return s_instance ?? (s_instance = new DialogsController());
        }
    }

    /// <summary>
    /// Subscrybes other listiners.
    /// </summary>
    private void SubscribeEvents()
    {
        EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(OnDialogChangedStateEvent);
        EventDispatcher.Instance.AddListener<SceneChangedEvent>(OnSceneChangedEvent);
    }

    /// <summary>
    /// Unsubscribes events.
    /// </summary>
    public void UnSubscribeEvents()
    {
        EventDispatcher.Instance.RemoveListener<DialogChangedStateEvent>(OnDialogChangedStateEvent);
        EventDispatcher.Instance.RemoveListener<SceneChangedEvent>(OnSceneChangedEvent);
    }

    private void OnSceneChangedEvent(SceneChangedEvent e)
    {
        // Unsubscribing stops the old instance from reacting to later events. Reading Instance at
        // the end then builds a fresh controller with an empty list that subscribes again.
        UnSubscribeEvents();
        m_dialogStack = null;
        s_instance = null;
        DialogsController controller = DialogsController.Instance;
    }

    // Слушатель состояние диалогов.
    // Это центральный нод способные закрывать и открывать диалоги. 
    private void OnDialogChangedStateEvent(DialogChangedStateEvent ev)
    {
        // A null or destroyed sender only fails the assertion and changes nothing.
        if (ev.Self)
        {
            DialogState state = ev.Self.CurrentDialogState;

            // if Start Show animation.
            if (state == DialogState.StartShowAnimation)
            {
            // The lookup is by reference. The dialog is expected to be on the list already, since
            // UpdateDialogsState starts only listed dialogs.
            DialogBase dialog = m_dialogStack.FirstOrDefault(e => e == ev.Self);
                Logger.Assert(dialog != null, "DialogController::OnDialogChangedStateEvent() - m_dialogStack.BinarySearch(e.Self) - dialog = null");
                // The name and the canvas order both come from the current count. For example,
                // with two dialogs listed, the showing one becomes dialog_2 at order 2.
                dialog.name = this.CreateNameDialog();
                dialog.UpdateOrderInCanvas(this.GetCountDialogs());
            }
            else if (state == DialogState.EndHideAnimation)
            {
                Logger.Assert(m_dialogStack.Count > 0, "Errorka : m_dialogStack size = 0");
                DialogBase dialog = m_dialogStack.FirstOrDefault(e => e == ev.Self);
                Logger.Assert(dialog != null, "DialogController::OnDialogChangedStateEvent() - m_dialogStack.BinarySearch(e.Self) - dialog = null");
                // Removal comes before the renumbering and before the backdrop check, so both of
                // them see the reduced count.
                m_dialogStack.Remove(dialog);
                dialog.DestroyCurrentDialog();

                // Renumbers the remaining dialogs by position, so names and orders stay 1..n with
                // no gap. For example, closing B out of A, B, C leaves A as dialog_1 and C as
                // dialog_2.
                for (int i = 0; i < m_dialogStack.Count; i++)
                {
                    int id = i + 1;
                    DialogBase tempDialog = this.m_dialogStack[i];
                    tempDialog.name = "dialog_" + id;
                    tempDialog.UpdateOrderInCanvas(id);
                }

                // A finished hide frees the animation slot, so a waiting dialog may start showing
                // or hiding now; the same holds for a finished show below.
                this.UpdateDialogsState();
            }
            else if (state == DialogState.EndShowAnimation)
            {
                this.UpdateDialogsState();
            }

            // Runs for every state after the list changes above, so the backdrop follows the
            // post-event dialog count.
            СheckStateShadow(state);
        }
        else
        {
            Logger.Assert(false);
        }
    }

    private void Start()
    {
        this.SubscribeEvents();
    }

    private void OnDestroy()
    {
        this.UnSubscribeEvents();
    }

    private void RemoveShadow()
    {
        this.HideAnimationShadow();
    }

    private void ShowAnimationShadow()
    {
        try 
        {
            // The fade starts fully transparent and reaches an alpha of 140/255 over 0.2 s. Any
            // exception, such as a missing backdrop, is logged instead of thrown.
            Image im = m_gameShadow.GetComponent<Image>();
            im.color = new Color(0, 0, 0, 0);
            im.DOFade(140.0f / 255.0f, 0.2f);
        }
        catch (Exception ex) 
        {
            Logger.Log("DialogsController::ShowAnimationShadow() - CRASH, " + ex.Message);
        }
    }

    private void HideAnimationShadow()
    {
        try
        {
            GameObject shadow = m_gameShadow;
            m_gameShadow = null;
            Image im = shadow.GetComponent<Image>();
            // The backdrop object is destroyed only after the fade ends; m_gameShadow is released
            // at once so a new dialog creates its own backdrop.
            im.DOFade(0, 0.2f).OnComplete(() =>
            {
                UnityEngine.Object.Destroy(shadow);
            });
        }
        catch (Exception ex) 
        {
            Logger.Log("DialogsController::HideAnimationShadow() - CRASH, " + ex.Message);
        }
    }

    private bool CreateShadow()
    {
        bool result = false;
        // Only when exactly one dialog is open and no backdrop exists is one made. The method
        // returns true just then, so the fade-in runs once per backdrop.
        if (GetCountDialogs() == 1 && m_gameShadow == null)
        {
            // The backdrop is instantiated unparented; UpdateParentShadow moves it under the
            // dialog's parent right after.
            m_gameShadow = UnityEngine.Object.Instantiate(ResourcesManager.Instance.Load<GameObject>("Dialogs/Dialogs_v_2.0/ShadowDialog", true));
            result = true;
        }

        return result;
    }

    private void UpdateStateShadow (DialogShadowState state)
    {
        if (state == DialogShadowState.Create)
        {
            if (CreateShadow()) 
            {
                ShowAnimationShadow();
            }   
            UpdateParentShadow();
        }
        else if (state == DialogShadowState.Remove )
        {
            RemoveShadow();
        }
        else if (state == DialogShadowState.ChangeParent)
        {
            UpdateParentShadow();
        }
    }

    private void СheckStateShadow (DialogState stateDialog)
    {
        // Cases, using the count after the event: one dialog starting to show creates the
        // backdrop; one or more dialogs with a show starting or a hide ended moves it; zero
        // dialogs after an ended hide removes it. Other states leave it alone.
        if (GetCountDialogs() == 1 && stateDialog == DialogState.StartShowAnimation)
        {
            UpdateStateShadow(DialogShadowState.Create);
            return;
        }

        if (GetCountDialogs() >= 1 && (stateDialog == DialogState.StartShowAnimation || stateDialog == DialogState.EndHideAnimation))
        {
            UpdateStateShadow(DialogShadowState.ChangeParent);
        }
        else if (GetCountDialogs() == 0 && stateDialog == DialogState.EndHideAnimation)
        {
            UpdateStateShadow(DialogShadowState.Remove);
        }  
    }

    private void UpdateParentShadow()
    {
        Logger.Assert(m_gameShadow != null, "DialogsController::CreateShadow() - m_gameShadow == null");

        DialogBase dialogLast = GetLastDialog();

        Transform parentTransform = dialogLast.gameObject.transform.parent;
        // The backdrop becomes a sibling of the last dialog. At sibling index 0 it is drawn before
        // every other child of that parent, so it sits behind the dialogs.
        m_gameShadow.transform.SetParent(parentTransform.transform, false);
        m_gameShadow.transform.SetSiblingIndex(0);
    }

    private DialogBase GetLastDialog()
    {
        Logger.Assert(m_dialogStack.Count > 0, "DialogsController::GetLastDialog() - m_dialogStack.Count == 0" );
        return m_dialogStack[m_dialogStack.Count - 1];
    }

    public void AddDialogToStack(DialogGeneric2 dialog)
    {
        // UpdateDialogsState then acts on the first dialog that is Began, BeganWaiting or
        // StartHideAnimationWaiting. That is the new dialog only when no earlier one is waiting.
        m_dialogStack.Add(dialog);
        this.UpdateDialogsState();
    }

    public void CloseLastDialogUsingBackKey()
    {
        // With nothing open, the back key behaves like CloseLastDialog. Otherwise the top dialog
        // closes unless it sets IgnoreBackKey.
        if (m_dialogStack.Count == 0)
        {
            this.CloseLastDialog();
        }
        else
        {
            DialogBase lastDialog = m_dialogStack.Last();
            if (lastDialog != null && !lastDialog.IgnoreBackKey)
            {
                this.CloseDialog(lastDialog);
            }
        }
    }

    public void CloseLastDialog()
    {
        if (m_dialogStack.Count == 0)
        {
      // With no dialog open, the Game scene shows the level-failed dialog instead of the exit
      // dialog.
      if (ScenesManager.Instance.CurrentScene == Scenes.Game)
      {
        DialogLevelFailed.CreateAndShow(true);
        return;
      }

      DialogExit.CreateAndShow();
        }
        else
        {
            DialogBase lastDialog = m_dialogStack.Last();

            Logger.Assert(lastDialog != null, "Last dialog was not found!");
            if (lastDialog != null)
            {
                this.CloseDialog(lastDialog);
            }
        }
    }

    /// <summary>
    /// возвращает список всех диалогов данного типа
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<DialogBase> GetDialog<T>() where T : DialogBase
    {
        // Returns a new list holding every dialog of type T, in list order, or an empty list when
        // none match.
        return m_dialogStack.FindAll(delegate(DialogBase dialog) { return dialog is T; });
    }

    public void CloseDialog<T>(T dialog) where T : Component
    {
        // This is computed once before the search. A dialog that is not on the list is ignored.
        bool allowShowOrHideDialog = this.AllowShowOrHideDialog();

        foreach (DialogBase d in m_dialogStack)
        {
            if (d == dialog)
            {
                if (allowShowOrHideDialog)
                {
                    // Only a fully displayed dialog starts hiding at once. Any other state becomes
                    // StartHideAnimationWaiting, which UpdateDialogsState picks up on a later
                    // pass.
                    if (d.CurrentDialogState == DialogState.Displayed)
                    {
                        d.StartHideAnimation();
                    }
                    else
                    {
                        d.CurrentDialogState = DialogState.StartHideAnimationWaiting;
                    }
                }
                else
                {
                    d.CurrentDialogState = DialogState.StartHideAnimationWaiting;
                }

                break;
            }
        }
    }

    /// <summary>
    /// return true - если можно показать или скрыть диалог.
    /// За один  проход показываеться только один диалог или скрываеться.
    /// </summary>
    private bool AllowShowOrHideDialog()
    {
        // Returns false as soon as any dialog is in the middle of a show or hide animation.
        // Waiting and finished states do not block, and an empty list allows.
        bool res = true;
        foreach (DialogBase d in m_dialogStack)
        {
            switch (d.CurrentDialogState)
            {
                // Если диалог в состояни  анимации показа-скрытия .... ничего не показываем, ждем.
                case DialogState.StartShowAnimation: 
                    res = false;
                    break;

                case DialogState.StartHideAnimation: 
                    res = false;
                    break;
            }
        }

        return res;
    }

    /// <summary>
    /// Основой центр управления диалогами. (показать - скрыть ).
    /// </summary>
    private void UpdateDialogsState()
    {
        // Example: A is in StartShowAnimation when B is added as Began, so the flag is false and B
        // becomes BeganWaiting. When A's EndShowAnimation arrives this runs again, passes over A,
        // finds B and starts its show.
        bool allowShowOrHideDialog = this.AllowShowOrHideDialog();
        foreach (DialogBase d in m_dialogStack)
        {
            if (d.CurrentDialogState == DialogState.Began)
            {
                if (allowShowOrHideDialog)
                {
                    d.StartShowAnimation();
                }
                else
                {
                    d.CurrentDialogState = DialogState.BeganWaiting;
                }

                // Each pass stops after the first eligible dialog, so at most one dialog starts an
                // animation per pass.
                break;
            }
            else if (d.CurrentDialogState == DialogState.BeganWaiting)
            {
                if (allowShowOrHideDialog)
                {
                    d.StartShowAnimation();
                }
                else
                {
                    d.CurrentDialogState = DialogState.BeganWaiting;
                }

                break;
            }
            else if (d.CurrentDialogState == DialogState.StartHideAnimationWaiting)
            {
                if (allowShowOrHideDialog)
                {
                    d.StartHideAnimation();
                }
                else
                {
                    d.CurrentDialogState = DialogState.StartHideAnimationWaiting;
                }
                break;
            }
        }
    }

    public int GetCountDialogs()
    {
        return m_dialogStack.Count;
    }

    private string CreateNameDialog()
    {
        int result = this.GetCountDialogs();
        // A count of zero or less is logged as an error, but a name such as dialog_0 is still
        // returned.
        if (result <= 0)
        {
            Logger.LogError("count <= 0");
        }

        return "dialog_" + result;
    }
}
