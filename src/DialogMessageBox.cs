using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The generic message box: a title, a message and the buttons its creator adds.
/// </summary>
public class DialogMessageBox : DialogGeneric2
{
    private const string PREFAB_PATH = "Dialogs/DialogMessageBox";

    [SerializeField]
    [Header("Properties DialogMessageBox")]
    private Text m_message;

    public static DialogMessageBox CreateAndShow()
    {
        GameObject root = CreateCanvasAndCreateDialog(PREFAB_PATH);
        return root.GetComponentInChildren<DialogMessageBox>();
    }

    public DialogMessageBox SetMessage(string message)
    {
        m_message.text = message;
        return this;
    }

    public DialogMessageBox SetMessageAlignment(TextAnchor alignment)
    {
        m_message.alignment = alignment;
        return this;
    }
}
