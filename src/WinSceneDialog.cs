/*
 * Win-scene dialog: on show it renames itself "WinScene", makes the shadow's BoxCollider2D a
 * trigger, starts the win scene through GameManager at 0.1 s and plays the people "Show" trigger
 * at 0.2 s, then reports the show complete. It closes on WinSceneAllCoinsCollectedEvent or on a
 * tap accepted from 0.75 s after Start. Hiding plays "Hide", and 0.15 s later it asks GameManager
 * for the level-completed dialog.
 */
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;


public class WinSceneDialog : DialogGeneric2
{
    [Header("Properties Level Completed"), SerializeField] private Animator m_peoplesAnimator;
    [SerializeField] private CanvasGroup m_canvasGroup;

    private WinSceneHelper m_winSceneHelper;
    private bool m_isClosed;
    private bool m_allowClose;

    private void OnWinSceneAllCoinsCollectedEvent(WinSceneAllCoinsCollectedEvent e)
    {
        CloseDialog();
    }

    public void Start()
    {
        // Subscribed here; the listener is removed in OnDestroy, and earlier in OnClick.
        EventDispatcher.Instance.AddListener<WinSceneAllCoinsCollectedEvent>(OnWinSceneAllCoinsCollectedEvent);
        DOTween.Sequence().AppendInterval(0.75f).AppendCallback(()=> { m_allowClose = true; });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventDispatcher.Instance.RemoveListener<WinSceneAllCoinsCollectedEvent>(OnWinSceneAllCoinsCollectedEvent);
    }

    /// <summary>
    /// Point when starting creation of dialog
    /// </summary>
    protected override void StartShowСertainAnimation()
    {
        gameObject.name = "WinScene";

        GameObject obShadow = GameObject.FindGameObjectWithTag("ShadowDialog");
        // Needs an object tagged ShadowDialog that holds a BoxCollider2D.
        obShadow.GetComponent<BoxCollider2D>().isTrigger = true;

        DOTween.Sequence()
            .AppendInterval(0.1f)
            .AppendCallback(ShowWinScene)
            .AppendInterval(0.1f)
            .AppendCallback(() =>
            {
                m_peoplesAnimator.SetTrigger("Show");
            })
            .OnComplete(CompleteStartShowAnimationCallback);
    }

    /// <summary>
    /// Point when starting hiding dialog
    /// </summary>
    protected override void StartHideСertainAnimation()
    {
        m_peoplesAnimator.SetTrigger("Hide");

        DOTween.Sequence().AppendInterval(0.15f).AppendCallback(() => { CreateLevelCompletedDialog(); CompleteEndHideAnimationCallback(); });
    }

    /// <summary>
    /// Calculation of start position
    /// </summary>
    protected override void UpdateStartPosition()
    {
    }

    // Предзагрузка префаба неактивными
    public static void PreloadWinSceneDialog()
    {
        var prefab = ResourcesManager.Instance.Load<GameObject>("GameBoard/WinScene/WinScene");

        var ob = GameObject.Instantiate(prefab);

        GameObject.Destroy(ob);
    }

    // Статический метод создания диалога
    public static WinSceneDialog CreateAndShow()
    {
        var dialog = CreateCanvasAndCreateDialog("GameBoard/WinScene/WinScene");
        var component = dialog.GetComponentInChildren<WinSceneDialog>();

        return component;
    }

    /// <summary>
    /// Close dialog
    /// </summary>
    public override void CloseDialog()
    {
        // The event path closes without checking this flag; the flag only stops OnClick from
        // closing the dialog again.
        m_isClosed = true;

        base.CloseDialog();
    }

    private void ShowWinScene()
    {
        m_winSceneHelper = GameManager.Instance.ShowWinScene();
    }

    public static void CreateLevelCompletedDialog()
    {
        GameManager.Instance.CreateLevelCompletedDialog();
    }

    public void OnClick()
    {
        // Taps in the first 0.75 s after Start, and after any close, are ignored.
        if (m_allowClose == false)
            return;

        if (m_isClosed)
            return;

        // Unsubscribing first keeps a coins-collected event during the 0.4 s fade from calling
        // CloseDialog a second time.
        EventDispatcher.Instance.RemoveListener<WinSceneAllCoinsCollectedEvent>(OnWinSceneAllCoinsCollectedEvent);

        DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 0.0f, 0.4f);

        EventDispatcher.Instance.Raise(new WinSceneCoinHideEvent());

        // Relies on ShowWinScene having stored the helper 0.1 s into the show.
        m_winSceneHelper.ForceRemoveListener();

        CloseDialog();
    }

    public void SetIdleState()
    {
        m_peoplesAnimator.SetTrigger("Idle");
    }
}
