/*
 * A loading dialog that fades in from transparent, pulses its text and spins an indicator in
 * endless loops, and closes when a HideLoadingEvent is dispatched. Awake subscribes to the event
 * and starts both loops. CloseDialog acts only once: it unsubscribes, waits one second, kills both
 * loops by id and then runs the base close. If a close was requested before the show animation
 * begins, the show override skips the fade and closes at once.
 */
using Sellevo.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static SimpleEventDispatcher;
using Logger = Sellevo.Core.Logger;

#region  Event classes

/// <summary>
/// Carries no data; dispatching it closes every DialogLoading that subscribed in Awake and has not
/// closed yet.
/// </summary>
public class HideLoadingEvent : GameEvent
{
    public HideLoadingEvent()
    {
    }
}

#endregion

public class DialogLoading : DialogGeneric2
{
    #region Constants

    private const float ANIMATION_TIME = 0.15f;

    #endregion

    #region Serialize Fields

    [SerializeField]
    [Header("Properties DialogLoading")]
    private Text m_text;
    [SerializeField]
    private Transform m_loading;

    #endregion

    #region Fields

    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Each tween is tagged with its own id so that CloseDialog can kill both loops by id.
    /// </summary>
    private readonly object ANIMATION_IDLE_ID = UniqueAnimationId.Get();
    private readonly object ANIMATION_ROTATION_ID = UniqueAnimationId.Get();
    /// <summary>
    /// Set by the first CloseDialog call. It makes later calls return early, and
    /// StartShowСertainAnimation reads it to skip the fade.
    /// </summary>
    private bool m_isClosed;

    #endregion

    #region Public methods

    public static DialogLoading CreateAndShow()
    {
        var go = CreateCanvasAndCreateDialog("Dialogs/DialogLoading");
        var dlg = go.GetComponentInChildren<DialogLoading>();
        return dlg;
    }

    #endregion

    #region Unity APi

    private void Awake()
    {
        EventDispatcher.Instance.AddListener<HideLoadingEvent>(OnHideLoadingEvent);

        m_ignoreBackKey = true;
        m_canvasGroup = GetComponent<CanvasGroup>();
        // The dialog starts invisible; the show animation fades alpha up to 1.
        m_canvasGroup.alpha = 0f;
        // Scales the text from 1 to 1.3 over 0.5 s and back. int.MaxValue loops keep it running
        // until it is killed by id.
        m_text.transform.DOScale(Vector3.one * 1.3f, 0.5f)
            .SetId(ANIMATION_IDLE_ID).SetLoops(int.MaxValue, LoopType.Yoyo);
        // LocalAxisAdd adds a full -360° turn about z each second to the current rotation, so the
        // spinner turns clockwise continuously.
        m_loading.transform.DORotate(new Vector3(0, 0, -360), 1, RotateMode.LocalAxisAdd)
            .SetId(ANIMATION_ROTATION_ID).SetLoops(int.MaxValue);
    }

    #endregion

    #region Event handlers

    private void OnHideLoadingEvent(HideLoadingEvent e)
    {
        Logger.Log("DialogLoading: OnHideLoadingEvent");
        CloseDialog();
    }

    #endregion

    #region Public methods

    public override void CloseDialog()
    {
        if (m_isClosed)
            return;

        m_isClosed = true;
        EventDispatcher.Instance.RemoveListener<HideLoadingEvent>(OnHideLoadingEvent);


        // Both loops keep running during the one-second interval and are killed just before the
        // base close runs.
        DOTween.Sequence().AppendInterval(1).
            AppendCallback(() =>
            {
                DOTween.Kill(ANIMATION_ROTATION_ID);
                DOTween.Kill(ANIMATION_IDLE_ID);
                base.CloseDialog();
            });
    }

    #endregion

    #region Protected methods

    protected override void StartShowСertainAnimation()
    {
        if (!m_isClosed)
        {
            DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 1, ANIMATION_TIME)
                .OnComplete(CompleteStartShowAnimationCallback);
        }
        else
        {
            // A close was requested before showing. The state is marked Displayed and the base
            // close runs without the fade-in.
            CurrentDialogState = DialogState.Displayed;
            base.CloseDialog();
        }
    }

    protected override void StartHideСertainAnimation()
    {
        // Fades alpha to 0 over 0.15 s, then hands over to the hide-complete callback.
        DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 0, ANIMATION_TIME)
            .OnComplete(CompleteEndHideAnimationCallback);
    }

    /// <summary>
    /// The dialog keeps its prefab position instead of being moved to a start position.
    /// </summary>
    protected override void UpdateStartPosition()
    {
        // do nothing
    }

    #endregion
}
