/*
 * Well-done splash: on show the shine scales up and spins, the text and the particles start after
 * inspector delays, and the dialog closes itself after m_delayBeforeStartClose. Hiding fades the
 * text and the shine, then 0.2 s later opens the level-completed dialog if the player tapped at
 * least twice, and the win scene otherwise. Taps never close the splash early.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class WellDone : DialogGeneric2
{
    [Header("Properties Well Done"), SerializeField] private Animator m_textAnimator;
    [SerializeField] private GameObject m_splashParticle;
    [SerializeField] private GameObject m_shineObject;
    private bool m_userSkipped;
    private int m_clickCounter;
    [SerializeField] private float m_splashShineSpeed;
    [SerializeField] private float m_delayStartText;
    [SerializeField] private float m_delayStartSplash;
    [SerializeField] private float m_delayBeforeStartClose;


    /// <summary>
    /// Point when starting creation of dialog
    /// </summary>
    protected override void StartShowСertainAnimation()
    {
        ShowShine();
        ShowText();
        ShowParticle();
        // The show is reported complete right after the timers are scheduled, before the text, the
        // particles or the close have run.
        CompleteStartShowAnimationCallback();
        DOTween.Sequence().AppendInterval(m_delayBeforeStartClose).AppendCallback(() => { CloseDialog(); });

    }

    /// <summary>
    /// Point when starting hiding dialog
    /// </summary>
    protected override void StartHideСertainAnimation()
    {

        DOTween.Sequence().AppendInterval(0.0f).AppendCallback(() =>
        {
            HideAnimation();

            if (m_userSkipped == false)
            {
                GameObject fader = GameObject.FindGameObjectWithTag("ShadowDialog");
                Image _shadowImage = fader.GetComponent<Image>();
                // When not skipped, the shadow fades to 83/255, about 0.33, over 0.2 s; an object
                // tagged ShadowDialog with an Image must exist.
                _shadowImage.DOFade(83 / 255.0f, 0.2f);
            }
        }).AppendInterval(0.2f).AppendCallback(() => {

                if (m_userSkipped)
                {
                // When skipped, this goes straight to the level-completed dialog without the win
                // scene, and darkens the shadow to 140/255, about 0.55.
                WinSceneDialog.CreateLevelCompletedDialog();

                    GameObject fader = GameObject.FindGameObjectWithTag("ShadowDialog");
                    Image _shadowImage = fader.GetComponent<Image>();
                    _shadowImage.DOFade(140 / 255.0f, 0.2f);
                }
                else
                    WinSceneDialog.CreateAndShow();

                CompleteEndHideAnimationCallback();
        });

    }

    /// <summary>
    /// Calculation of start position
    /// </summary>
    protected override void UpdateStartPosition()
    {
    }

    // Статический метод создания диалога
    public static WellDone CreateAndShow()
    {
        var dialog = CreateCanvasAndCreateDialog("Dialogs/DialogLevelCompleted/WellDonePanelHost");
        var component = dialog.GetComponentInChildren<WellDone>();

        return component;
    }

    public void SplashParticleShow()
    {
        m_splashParticle.SetActive(true);
    }

    public void ShowShine()
    {
        m_shineObject.transform.localScale = Vector3.zero;
        m_shineObject.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), m_splashShineSpeed);
        // One full turn every 5 s for 999 loops, roughly 83 minutes.
        DOTween.Sequence().Append(m_shineObject.transform.DOLocalRotate(new Vector3(0, 0, -360), 5f, RotateMode.FastBeyond360)).SetLoops(999);
    }

    public void ShowText()
    {
        DOTween.Sequence().AppendInterval(m_delayStartText).AppendCallback(() => { m_textAnimator.SetTrigger("Show"); });
    }

    public void ShowParticle()
    {
        DOTween.Sequence().AppendInterval(m_delayStartSplash).AppendCallback(() => { SplashParticleShow(); });
    }

    private void HideAnimation()
    {
        m_textAnimator.SetTrigger("Hide");
        // Scale and fade take 3 and 3.5 times m_splashShineSpeed; at 0.2 that is 0.6 s to reach
        // scale 1.5 and 0.7 s to become transparent.
        m_shineObject.transform.DOScale(Vector3.one * 1.5f, m_splashShineSpeed *3);
        float _splashShineHideSpeedFade = m_splashShineSpeed * 3.5f;
        CanvasGroup _splashShine = m_shineObject.GetComponent<CanvasGroup>();
        // Fades the CanvasGroup when one exists, otherwise the Image, which must then exist.
        if(_splashShine != null)
        {
            DOTween.To(() => _splashShine.alpha, x => _splashShine.alpha = x, 0.0f, _splashShineHideSpeedFade);
        }
        else
        {
            Image _imageShine = m_shineObject.GetComponent<Image>();
            _imageShine.DOFade(0, _splashShineHideSpeedFade);
        }
    }

    public void OnClick()
    {
        // Counts every tap, even after skipping; only the second tap changes anything, so a single
        // tap keeps the win-scene path.
        m_clickCounter += 1;

        if (m_userSkipped)
            return;

        if (m_clickCounter > 1)
            m_userSkipped = true;
    }
}
