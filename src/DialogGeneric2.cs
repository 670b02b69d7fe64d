using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// The standard dialog: a prefab under its own canvas, with a title, a close button and buttons added
/// at run time. CreateCanvasAndCreateDialog puts it in state Began and hands it to DialogsController in
/// the next frame, so that the creator's setup (texts, buttons, callbacks) and the dialog's Start come
/// before the show. The show and hide play the DialogGenericStandartAnimations of the prefab unless a
/// subclass overrides StartShowСertainAnimation / StartHideСertainAnimation; either way they end in
/// CompleteStartShowAnimationCallback / CompleteEndHideAnimationCallback.
/// </summary>
public class DialogGeneric2 : DialogBase
{
    private const string CANVAS_PATH = "Dialogs/Dialogs_v_2.0/CanvasDialog";

    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Button m_closeButton;

    /// <summary>
    /// Parent of the buttons added by AddNewButton.
    /// </summary>
    [SerializeField]
    private Transform m_buttonsPanel;

    /// <summary>
    /// Copied for each added button.
    /// </summary>
    [SerializeField]
    private ButtonScript m_buttonTemplate;

    private GameObject m_root;
    private Canvas m_dialogCanvas;
    private DialogGenericStandartAnimations m_animations;
    private readonly List<UnityAction> m_closeButtonCallbacks = new List<UnityAction>();

    public Canvas DialogCanvas
    {
        get { return m_dialogCanvas; }
    }

    /// <summary>
    /// Instantiates the dialog canvas ("CanvasDialog(Clone)") and the prefab at prefabPath under it, and
    /// returns the canvas; the dialog component is found in its children.
    /// </summary>
    public static GameObject CreateCanvasAndCreateDialog(string prefabPath)
    {
        GameObject canvasObject = Instantiate(ResourcesManager.Instance.Load<GameObject>(CANVAS_PATH));

        GameObject dialogObject = Instantiate(ResourcesManager.Instance.Load<GameObject>(prefabPath));
        dialogObject.transform.SetParent(canvasObject.transform, false);

        DialogGeneric2 dialog = dialogObject.GetComponentInChildren<DialogGeneric2>();
        Logger.Assert(dialog != null, "DialogGeneric2::CreateCanvasAndCreateDialog() - no dialog in " + prefabPath);
        if (dialog != null)
        {
            dialog.Setup(canvasObject);
        }

        return canvasObject;
    }

    /// <summary>
    /// Screen height in world units (the main camera's view), the distance a dialog slides in from.
    /// </summary>
    public static float GetScreenHeight()
    {
        Camera camera = Camera.main;
        return camera != null ? camera.orthographicSize * 2f : Screen.height;
    }

    public void SetTitle(string title)
    {
        if (m_title != null)
        {
            m_title.text = title;
        }
    }

    /// <summary>
    /// Adds a callback run when the close (X) button is pressed, before the dialog closes.
    /// </summary>
    public void SetCallbackOnCloseButton(UnityAction callback)
    {
        m_closeButtonCallbacks.Add(callback);
    }

    /// <summary>
    /// Adds a button; pressing it closes the dialog. The callback runs once the dialog has hidden, or
    /// at once on the press when isCallbackAfterHide is false.
    /// </summary>
    public void AddNewButton(DialogButtonDef buttonDef, UnityAction callback = null, bool isCallbackAfterHide = true)
    {
        GameObject buttonObject = Instantiate(m_buttonTemplate.gameObject);
        buttonObject.transform.SetParent(m_buttonsPanel != null ? m_buttonsPanel : transform, false);
        buttonObject.SetActive(true);

        ButtonScript button = buttonObject.GetComponent<ButtonScript>();
        button.Initialize(buttonDef);
        button.Button.onClick.AddListener(() => OnButtonClick(callback, isCallbackAfterHide));
    }

    public virtual void OnButtonClose()
    {
        if (CurrentDialogState != DialogState.Displayed)
        {
            return;
        }

        foreach (UnityAction callback in m_closeButtonCallbacks.ToArray())
        {
            callback();
        }
        CloseDialog();
    }

    public void OnCloseDialog()
    {
        CloseDialog();
    }

    public override void StartShowAnimation()
    {
        CurrentDialogState = DialogState.StartShowAnimation;
        GameSoundManager.PlayUIDialoguesEffect(GetType(), true);
        SendAnalyticsShowed();
        UpdateStartPosition();
        StartShowСertainAnimation();
    }

    public override void StartHideAnimation()
    {
        CurrentDialogState = DialogState.StartHideAnimation;
        GameSoundManager.PlayUIDialoguesEffect(GetType(), false);
        AnalyticsEvents.SendDialogClosed(CreateDialogNameForAnalytics(0, GetType().Name));
        StartHideСertainAnimation();
    }

    public override void UpdateOrderInCanvas(int order)
    {
        if (m_dialogCanvas != null)
        {
            m_dialogCanvas.sortingOrder = order;
        }
    }

    /// <summary>
    /// Destroys the dialog with its canvas.
    /// </summary>
    public override void DestroyCurrentDialog()
    {
        Destroy(m_root != null ? m_root : gameObject);
    }

    protected virtual void StartShowСertainAnimation()
    {
        DialogGenericStandartAnimations animations = GetAnimations();
        animations.OnCompleteCallback = CompleteStartShowAnimationCallback;
        animations.StartShowAnimation();
    }

    protected virtual void StartHideСertainAnimation()
    {
        DialogGenericStandartAnimations animations = GetAnimations();
        animations.OnCompleteCallback = CompleteEndHideAnimationCallback;
        animations.StartHideAnimation();
    }

    /// <summary>
    /// Places the dialog where its show animation starts.
    /// </summary>
    protected virtual void UpdateStartPosition()
    {
        GetAnimations().UpdateStartPosition();
    }

    protected virtual void CompleteStartShowAnimationCallback()
    {
        EndShow();
    }

    protected virtual void CompleteEndHideAnimationCallback()
    {
        CurrentDialogState = DialogState.EndHideAnimation;
    }

    /// <summary>
    /// The dialog's name for analytics: dName from startIndex on, in lower case with "_" between the
    /// words, e.g. "DialogLevelFailed" gives "dialog_level_failed".
    /// </summary>
    protected virtual string CreateDialogNameForAnalytics(int startIndex, string dName)
    {
        StringBuilder result = new StringBuilder();
        for (int i = startIndex; i < dName.Length; i++)
        {
            char c = dName[i];
            if (char.IsUpper(c) && result.Length > 0)
            {
                result.Append('_');
            }
            result.Append(char.ToLowerInvariant(c));
        }
        return result.ToString();
    }

    protected virtual void SendAnalyticsShowed()
    {
        AnalyticsEvents.SendDialogShowed(CreateDialogNameForAnalytics(0, GetType().Name));
    }

    private void Setup(GameObject root)
    {
        m_root = root;
        m_dialogCanvas = root.GetComponent<Canvas>();
        if (m_closeButton != null)
        {
            m_closeButton.onClick.AddListener(OnButtonClose);
        }
        // A template inside the dialog (not a prefab asset) stays hidden; AddNewButton shows its copies.
        if (m_buttonTemplate != null && m_buttonTemplate.transform.root == transform.root)
        {
            m_buttonTemplate.gameObject.SetActive(false);
        }

        CurrentDialogState = DialogState.Began;
        StartCoroutine(AddToStackNextFrame());
    }

    private IEnumerator AddToStackNextFrame()
    {
        yield return null;
        DialogsController.Instance.AddDialogToStack(this);
    }

    private void OnButtonClick(UnityAction callback, bool isCallbackAfterHide)
    {
        // A button acts once, on a displayed dialog.
        if (CurrentDialogState != DialogState.Displayed)
        {
            return;
        }

        if (callback != null)
        {
            if (isCallbackAfterHide)
            {
                SetCallbackOnEvent(DialogState.EndHideAnimation, callback);
            }
            else
            {
                callback();
            }
        }
        CloseDialog();
    }

    /// <summary>
    /// The prefab's DialogGenericStandartAnimations; a prefab without one gets the default.
    /// </summary>
    private DialogGenericStandartAnimations GetAnimations()
    {
        if (m_animations == null)
        {
            m_animations = GetComponent<DialogGenericStandartAnimations>();
            if (m_animations == null)
            {
                m_animations = gameObject.AddComponent<DialogGenericStandartAnimations>();
            }
        }
        return m_animations;
    }
}
