/*
 * A warning dialog shown while the social layer has not finished initializing. It closes itself
 * when a RaveInitializedEvent arrives, or when the show animation completes and SocialController
 * already reports initialization done. CreateAndShow adds a localized title, starts a looping
 * spinner and sets the message text. Start then subscribes to the event and raises the sorting
 * order of two named canvases. CloseDialog runs once, unsubscribes and delays the base close by
 * one second. OnDestroy kills the spinner tween and unsubscribes again.
 */
using Sellevo.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static SimpleEventDispatcher;
using Social;
using Logger = Sellevo.Core.Logger;

public class DialogRaveInitializationStuck : DialogGeneric2
{ 
#region Serialize Fields

    [SerializeField]
    [Header("Properties DialogRaveInitializationStuck")]
    private Text m_messageText;
    [SerializeField]
    private GameObject m_loading;

#endregion

    #region Other vars

    /// <summary>
    /// Guards CloseDialog so repeated events or calls close the dialog only once.
    /// </summary>
    private bool m_isClosed;
    private object ANIM_ROTATION_ID = UniqueAnimationId.Get();

    #endregion
    
    private void Start()
    {
        EventDispatcher.Instance.AddListener<RaveInitializedEvent>(OnRaveInitializedEvent);
        OrderHack();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The rotation loop is killed here, because CloseDialog does not kill it.
        DOTween.Kill(ANIM_ROTATION_ID);
        UnsubscribeFromEvents();
    }

    #region Event handlers

    private void OnRaveInitializedEvent(RaveInitializedEvent e)
    {
        Logger.Log("DialogRaveInitializationStuck: OnRaveInitializedEvent");
        CloseDialog();
    }

#endregion
    
    #region Public methods

    public static DialogRaveInitializationStuck CreateAndShow()
    { var go = CreateCanvasAndCreateDialog("Dialogs/DialogRaveInitializationStuck");
        var dlg = go.GetComponentInChildren<DialogRaveInitializationStuck>();
        // Decoration runs inside CreateAndShow, so the spinner and message are set before Start
        // subscribes to the event.
        dlg.AddTitle(Localizator.Instance.Get("common.title.warning")).Decoration();
        return dlg;
    }

    #endregion

    private void Decoration()
    {
        // Each one-second full turn uses InOutQuad easing, so the spinner speeds up and slows down
        // within every turn.
        m_loading.transform.DORotate(new Vector3(0, 0, -360), 1, RotateMode.LocalAxisAdd)
            .SetId(ANIM_ROTATION_ID).SetEase(Ease.InOutQuad).SetLoops(int.MaxValue);
        m_messageText.text = Localizator.Instance.Get("dlg.rave.stuck.message");
    }

    /// <summary>
    /// Returns a fixed analytics name and ignores both arguments.
    /// </summary>
    protected override string CreateDialogNameForAnalytics(int startIndex, string dName)
    {
        return "dialog_rave_stuck";
    }

    private void OrderHack()
    {
        // GameObject.Find only returns active objects, and the result is used without a null
        // check. Both named objects must therefore exist and be active when Start runs.
        GameObject progress = GameObject.Find("CanvasDialog(Clone)");
        Canvas progressCanvas = progress.GetComponent<Canvas>();
        // CanvasDialog(Clone) gets the highest short value as its sorting order and the transition
        // canvas gets one less, so the dialog canvas draws on top of it.
        progressCanvas.sortingOrder = short.MaxValue;

        GameObject transition = GameObject.Find("SceneTransitionDialog");
        Canvas transitionCanvas = transition.GetComponent<Canvas>();
        transitionCanvas.sortingOrder = short.MaxValue - 1;

        SetMainCamera hasCam = transition.GetComponent<SetMainCamera>();

        // SetMainCamera is added only when missing, so running Start again does not add a
        // duplicate.
        if (hasCam == null)
        {
            transition.AddComponent<SetMainCamera>();
        }
    }

    private void UnsubscribeFromEvents()
    {
        EventDispatcher.Instance.RemoveListener<RaveInitializedEvent>(OnRaveInitializedEvent);
    }

    #region Public methods

    public override void CloseDialog()
    {
        if (m_isClosed)
            return;

        m_isClosed = true;

        // Unsubscribing happens before the one-second delay, so a second RaveInitializedEvent is
        // not received during the wait.
        UnsubscribeFromEvents();

        DOTween.Sequence().AppendInterval(1).
            AppendCallback(() =>
         {
             base.CloseDialog();
         });
    }

    #endregion

    #region Protected methods

    protected override void CompleteStartShowAnimationCallback()
    {
        base.CompleteStartShowAnimationCallback();

        // Covers initialization that finished before the event could be received, for example
        // before Start subscribed.
        if (SocialController.Instance.IsInitialized)
        {
            CloseDialog();
        }
    }

    #endregion
}
