/*
 * CreateAndShow builds the dialog canvas from the prefab and hands a TextBoberDef to Init. Init
 * copies the def's texts into a queue, registers its callbacks, sets the speaker texture and side,
 * and shows the first text. Each NextText clears m_isCancelAllowed and starts a timer that sets it
 * again after m_closeDelay; CloseDialog checks this flag before doing anything. The show and hide
 * animations scale only the bubble's height, so the mirroring on x is kept.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble with a speaker (Robin by default) at the bottom of the screen. It shows its
/// texts one by one: a tap goes on to the next text and closes the bubble after the last one, but
/// only once CloseDelay seconds have passed since the current text appeared.
/// </summary>
public class TextBober : DialogGeneric2
{
    private const string PREFAB_PATH = "Tutorial/TextBober";
    private const string SPEAKER_TEXTURE_PATH = "Tutorial/Bober/";
    private const float SHOW_TIME = 0.25f;
    private const float HIDE_TIME = 0.2f;

    [Header("Properties TextBober")]
    [SerializeField] private Text m_text;
    [SerializeField] private Transform m_bubble;
    [SerializeField] private ImageLoader m_speaker;
    [SerializeField] private Button m_btnClose;

    private readonly Queue<string> m_texts = new Queue<string>();
    /// <summary>
    /// Only a default; Init replaces it with the def's CloseDelay.
    /// </summary>
    private float m_closeDelay = 0.8f;
    private bool m_isCancelAllowed;
    private TextBoberEnum m_boberType = TextBoberEnum.Robin;
    private Direction m_direction = Direction.Left;

    /// <summary>
    /// Wraps the text in a new TextBoberDef with that one text queued.
    /// </summary>
    public static TextBober CreateAndShow(string text)
    {
        var def = new TextBoberDef();
        def.AddTextToQueue(text);
        return CreateAndShow(def);
    }

    public static TextBober CreateAndShow(TextBoberDef def)
    {
        // The returned root is the created canvas, so the component is searched for among its
        // children.
        GameObject root = DialogGeneric2.CreateCanvasAndCreateDialog(PREFAB_PATH);
        TextBober bober = root.GetComponentInChildren<TextBober>();
        bober.Init(def);
        return bober;
    }

    public TextBober SetTypeBoberAndUpdateTexture(TextBoberEnum type)
    {
        m_boberType = type;
        if (m_speaker != null)
        {
            // The path ends with the enum's name, so Robin loads "Tutorial/Bober/Robin".
            m_speaker.TexturePath = SPEAKER_TEXTURE_PATH + type;
        }
        return this;
    }

    /// <summary>
    /// Left or Right: the side of the screen the speaker stands on (the bubble is mirrored).
    /// </summary>
    public TextBober SetDirection(Direction direction)
    {
        m_direction = direction;
        if (m_bubble != null)
        {
            Vector3 scale = m_bubble.localScale;
            // Abs makes the call repeatable: choosing Right twice keeps x negative instead of
            // flipping it back.
            float x = Mathf.Abs(scale.x);
            m_bubble.localScale = new Vector3(direction == Direction.Right ? -x : x, scale.y, scale.z);
            if (m_text != null)
            {
                Vector3 textScale = m_text.transform.localScale;
                // The text is mirrored as well, so under a flipped bubble the two negative scales
                // cancel and the text reads normally.
                m_text.transform.localScale = new Vector3(direction == Direction.Right ? -Mathf.Abs(textScale.x) : Mathf.Abs(textScale.x), textScale.y, textScale.z);
            }
        }
        return this;
    }

    private void Init(TextBoberDef def)
    {
        m_closeDelay = def.CloseDelay;
        foreach (string text in def.Texts)
        {
            m_texts.Enqueue(text);
        }

        foreach (KeyValuePair<DialogState, UnityEngine.Events.UnityAction> callback in def.Callbacks)
        {
            SetCallbackOnEvent(callback.Key, callback.Value);
        }

        SetTypeBoberAndUpdateTexture(def.BoberType);
        SetDirection(def.Direction);

        if (m_btnClose != null)
        {
            m_btnClose.onClick.AddListener(CloseDialog);
        }

        // The first text appears at once, which also starts its tap delay.
        NextText();
    }

    /// <summary>
    /// A tap: the next text if one is queued, else the bubble closes.
    /// </summary>
    public override void CloseDialog()
    {
        if (!m_isCancelAllowed)
        {
            return;
        }

        if (m_texts.Count > 0)
        {
            NextText();
            return;
        }

        // Cleared before closing, so taps during the hide animation are ignored.
        m_isCancelAllowed = false;
        base.CloseDialog();
    }

    private void NextText()
    {
        // With nothing queued, an empty text is shown.
        string text = m_texts.Count > 0 ? m_texts.Dequeue() : string.Empty;
        if (m_text != null)
        {
            // Turns literal backslash-n pairs from the data into real line breaks.
            m_text.text = text.Replace(@"\n", "\n");
        }

        m_isCancelAllowed = false;
        // A tap before this interval ends is ignored by CloseDialog.
        DOTween.Sequence().AppendInterval(m_closeDelay).AppendCallback(() => m_isCancelAllowed = true);
    }

    protected override void StartShowСertainAnimation()
    {
        Transform bubble = m_bubble != null ? m_bubble : transform;
        Vector3 scale = bubble.localScale;
        // Only y starts at 0 and grows back to the stored scale, so the x sign set by SetDirection
        // survives.
        bubble.localScale = new Vector3(scale.x, 0f, scale.z);
        DOTween.Sequence()
            .Append(bubble.DOScale(scale, SHOW_TIME).SetEase(Ease.OutBack))
            .AppendCallback(CompleteStartShowAnimationCallback);
    }

    protected override void StartHideСertainAnimation()
    {
        Transform bubble = m_bubble != null ? m_bubble : transform;
        Vector3 scale = bubble.localScale;
        // Squashes y to 0 while keeping x, then reports the end of the hide animation to the base
        // dialog.
        DOTween.Sequence()
            .Append(bubble.DOScale(new Vector3(scale.x, 0f, scale.z), HIDE_TIME).SetEase(Ease.InBack))
            .AppendCallback(CompleteEndHideAnimationCallback);
    }

    /// <summary>
    /// Empty override: no start position is set here.
    /// </summary>
    protected override void UpdateStartPosition()
    {
    }
}
