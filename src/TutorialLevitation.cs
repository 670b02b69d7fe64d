/*
 * Animates a tutorial dialog in which a character slides in from the side and a speech bubble
 * fades in after she arrives, then reverses this on hide. Each animation override builds one
 * DOTween sequence. On completion, each hands control back through
 * CompleteStartShowAnimationCallback or CompleteEndHideAnimationCallback. CreateAndShow loads the
 * prefab at a fixed resource path through the base helper and returns the component found beneath
 * it. Start keeps the close button inactive for the first 1.5 seconds.
 */
#region using

using DG.Tweening;
using Sellevo;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class TutorialLevitation : DialogGeneric2
{
    #region variables

    [SerializeField]
    [Header("Properties TutorialLevitation")]
    private GameObject m_buble;

    [SerializeField]
    private GameObject m_girl;

    [SerializeField]
    private Button m_btnClose;

    #endregion

    #region MonoBehaviour methods

    protected void Start()
    {
        // Disabling the Button component rather than its GameObject keeps the button visible but
        // ignoring clicks until the delayed callback turns it back on.
        m_btnClose.enabled = false;
        DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() => { m_btnClose.enabled = true; });
    }

    #endregion

    #region overrided methods

    protected override void StartShowСertainAnimation()
    {
        // The target X is 1.1 times the camera width in points, so a width of 10 puts the girl at
        // x = 11. Only the X component of moveTo is used below.
        var pos =  CameraUtils.CameraSizeInPoints().x;

        var moveTo = new Vector3(pos * 1.1f, m_girl.transform.localPosition.y, m_girl.transform.localPosition.z);

        var duration = 0.6f;
        var imageBuble = m_buble.GetComponent<Image>();
        var textBuble = m_buble.GetComponentInChildren<Text>();

        DOTween.Sequence()
            .AppendCallback(() =>
            {
                // Zero-duration fades hide the bubble instantly, so it is invisible while the girl
                // moves in.
                imageBuble.DOFade(0f, 0f);
                textBuble.DOFade(0f, 0f);
            })
            .Append(
                m_girl.GetComponent<RectTransform>().DOMoveX(moveTo.x, duration)
                    .SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                imageBuble.DOFade(1f, 0.4f);
                textBuble.DOFade(1f, 0.4f);
            }).OnComplete(() =>
            {
                this.CompleteStartShowAnimationCallback();
             
            });
        EventDispatcher.Instance.Raise(new BoberShowedEvent());
    }

    protected override void StartHideСertainAnimation()
    {
        var width = CameraUtils.CameraSizeInPoints().x;

        var duration = 0.6f;
        var imageBuble = m_buble.GetComponent<Image>();
        var textBuble = m_buble.GetComponentInChildren<Text>();

        DOTween.Sequence()
            .AppendCallback(() =>
            {
                // These fades run inside a callback, so the following 0.4 s interval is what makes
                // the exit move wait until the bubble has faded out.
                imageBuble.DOFade(0f, 0.4f);
                textBuble.DOFade(0f, 0.4f);
            }).AppendInterval(0.4f)
            .Append(
                m_girl.GetComponent<RectTransform>().DOMoveX(width * 2.7f, duration)
                    .SetEase(Ease.InBack)).OnComplete(() =>
            {
                CompleteEndHideAnimationCallback();
            });
    }

    #endregion

    #region static methods

    public static TutorialLevitation CreateAndShow()
    {
        var obj = CreateCanvasAndCreateDialog("Tutorial/TutorialBoberLevitation");
        var dialog = obj.GetComponentInChildren<TutorialLevitation>();
        return dialog;
    }

    #endregion

    protected override void UpdateStartPosition()
    {
       
    }
}
