/*
 * Builds the credits dialog from its prefab and fills its body text and title with localized
 * strings.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The credits screen, opened from the settings dialog.
/// </summary>
public class DialogCredits : DialogGeneric2
{
    private const string PREFAB_PATH = "Dialogs/DialogCredits";

    [SerializeField]
    [Header("Properties DialogCredits")]
    private Text m_text;

    public static DialogCredits CreateAndShow()
    {
        GameObject root = CreateCanvasAndCreateDialog(PREFAB_PATH);
        DialogCredits dialog = root.GetComponentInChildren<DialogCredits>();
        // The dialog joins the stack only a frame after creation, so these texts are in place
        // before it shows.
        dialog.m_text.text = Localizator.Instance.Get("dialog.credits.text");
        dialog.SetTitle(Localizator.Instance.Get("dialog.setting.button.credits"));
        return dialog;
    }
}
