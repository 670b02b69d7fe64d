/*
 * Runs a tutorial dialog in which a character slides in with a speech bubble of localized texts.
 * Callers get the instance from CreateAndShow and queue bubble types with AddBuble before Start
 * runs, because Start consumes the first one. Each close request shows the next queued bubble, and
 * the dialog really closes only when the queue is empty. Showing raises BoberShowedEvent and hides
 * the map top panel; the end of the hide animation raises TutorialBoberClosedEvent, and
 * destruction shows the panel again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sellevo.Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Raised with default field values once the hide animation has finished.
/// </summary>
public class TutorialBoberClosedEvent : GameEvent
{
    public bool ForceNextStep;
}

public class BoberShowedEvent : GameEvent
{
}

public class TutorialBober : DialogGeneric2
{
    [Header("Properties TutorialBober")]

    [SerializeField]
    private GameObject m_buble;

    [SerializeField]
    private GameObject m_girl;
    private TutorialText m_text;

    bool m_isCancelAllowed;

    [SerializeField]
    private Button m_btnClose;

    [SerializeField]
    private float m_showBoberDuration;

    [SerializeField]
    private float m_hideBoberDuration;

    [SerializeField]
    private float m_showBubleDuration;

    [SerializeField]
    private float m_hideBubleDuration;


    bool m_isFirstBuble = true;

    /// <summary>
    /// Pending bubble types, filled by AddBuble and drained one per NextBuble call.
    /// </summary>
    private readonly Queue<int> m_boberTypesQueue = new Queue<int>();
                                   
    /// <summary>
    /// Maps a bubble type to its localization key, for example 6 → "tutorial.lightning.1". A type
    /// missing from this map makes SetBubleWithType throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<int, string> m_keys = new Dictionary<int, string>
    {
        {1, "tutorial.1.bober.1-3"},
        {3, "tutorial.2.bober.1-1"},
        {5, "tutorial.crystal.bober.1-1"},
        {6, "tutorial.lightning.1"},
        {7, "tutorial.peasant.1-1"},
        {8, "tutorial.peasant.1-2"},
        {9, "tutorial.crystal.bober.2-1"},
        {10, "tutorial.crystal.bober.3-1"},
        {11, "tutorial.lightning.2"},
    };

    /// <summary>
    /// For the first 0.8 s both the button and CloseDialog ignore closes, so an early tap cannot
    /// skip the opening bubble.
    /// </summary>
    public void Start()
    {
        m_btnClose.enabled = false;
        m_text = m_buble.GetComponent<TutorialText>();

        // Dequeue throws on an empty queue, so at least one AddBuble call must come before this.
        NextBuble();
        DOTween.Sequence()
            .AppendInterval(0.8f)
               .AppendCallback(() =>
                {
                    m_isCancelAllowed = true;
                     m_btnClose.enabled = true;
                });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.Raise(new MapTopPanelToggleEvent{isShow = true});
    }
    protected override void StartShowСertainAnimation()
    {
        // The bubble is made transparent at once, the character moves to 1.1 × camera width + 35
        // (a width of 100 gives X = 145), and only then does the bubble fade in.
        float cameraWidth = CameraUtils.CameraSizeInPoints().x;

        DOTween.Sequence()
            .AppendCallback(() =>
            {
                AddTweens(0, 0);
            }).Append(m_girl.GetComponent<RectTransform>().DOMoveX(cameraWidth * 1.1f + 35, m_showBoberDuration).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                AddTweens(1, m_showBubleDuration);
            })
            .OnComplete(CompleteStartShowAnimationCallback);
        EventDispatcher.Instance.Raise(new BoberShowedEvent());
        
        EventDispatcher.Instance.Raise(new MapTopPanelToggleEvent{isShow = false});
    }

    protected override void StartHideСertainAnimation()
    {
        float cameraWidth = CameraUtils.CameraSizeInPoints().x;

        // The bubble fades out, the sequence waits for that same duration, and then the character
        // leaves to 2.7 × camera width.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                AddTweens(0, m_hideBubleDuration);
            }).AppendInterval(m_hideBubleDuration).Append(m_girl.GetComponent<RectTransform>().DOMoveX(cameraWidth * 2.7f, m_hideBoberDuration).SetEase(Ease.InBack))
            .OnComplete(CompleteEndHideAnimationCallback);
    }

    protected override void UpdateStartPosition()
    {
    }

    /// <summary>
    /// A tutorial waiting at step 0 starts when its bubble has gone.
    /// </summary>
    protected override void CompleteEndHideAnimationCallback()
    {
        base.CompleteEndHideAnimationCallback();
        EventDispatcher.Instance.Raise(new TutorialBoberClosedEvent());
    }

    public void AddBuble(int type)
    {
        m_boberTypesQueue.Enqueue(type);
    }

    void NextBuble()
    {
        int type = m_boberTypesQueue.Dequeue();
        if (m_isFirstBuble)
        {
            m_isFirstBuble = false;
            SetBubleWithType(type);
        }
        else
        {
            // The three callbacks have no intervals between them, so the text swap runs right
            // after the 0.2 s fade-out starts, and the 0.4 s fade-in follows.
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    AddTweens(0, 0.2f);
                }).AppendCallback(() =>
                {
                    SetBubleWithType(type);
                }).AppendCallback(() =>
                {
                    AddTweens(1, 0.4f);
                });
        }
    }

    void SetBubleWithType(int type)
    {
        m_text.SetText(Localizator.Instance.Get(m_keys[type]));
    }

    public override void CloseDialog()
    {
        if (!m_isCancelAllowed)
            return;
        // Every close with bubbles still queued shows the next one instead of closing.
        if(m_boberTypesQueue.Count > 0)
        {
            NextBuble();
        }
        else 
        {
            base.CloseDialog();
        }
    }

    public static TutorialBober CreateAndShow()
    {
        GameObject go_dialog = DialogGeneric2.CreateCanvasAndCreateDialog(("Tutorial/TutorialBober"));

        var bober = go_dialog.GetComponentInChildren<TutorialBober>();

        return bober;
    }

    /// <summary>
    /// Fades each Image and Text under the bubble to the given alpha. A duration of 0 is used when
    /// the change must happen at once.
    /// </summary>
    private void AddTweens(float end, float duration)
    {
        Image[] images = m_buble.GetComponentsInChildren<Image>();
        Text[] texts = m_buble.GetComponentsInChildren<Text>();
        foreach (var image in images)
        {
            image.DOFade(end, duration);
        }
        foreach (var text in texts)
        {
            text.DOFade(end, duration);
        }
    }
}
