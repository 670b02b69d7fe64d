/*
 * Builds the quit confirmation: a localized message and title, a quit button that ends the
 * application and a cancel button that only closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before quitting the game; the back key opens it when no dialog is open outside the Game scene.
/// </summary>
public class DialogExit : DialogGeneric2
{
    private const string PREFAB_PATH = "Dialogs/DialogExit";

    [SerializeField]
    [Header("Properties DialogExit")]
    private Text m_message;

    public static DialogExit CreateAndShow()
    {
        GameObject root = CreateCanvasAndCreateDialog(PREFAB_PATH);
        DialogExit dialog = root.GetComponentInChildren<DialogExit>();
        dialog.m_message.text = Localizator.Instance.Get("exit.dialog.message");
        // Both buttons close the dialog; Quit keeps the default isCallbackAfterHide, so
        // Application.Quit runs only once the hide animation has ended.
        dialog.AddTitle(Localizator.Instance.Get("exit.dialog.title"))
              .AddButton(new DialogButtonDef
                         {
                             ButtonType = DialogButtonType.Orange,
                             Text = Localizator.Instance.Get("common.btn.quit")
                         }, Quit)
              .AddButton(new DialogButtonDef
                         {
                             ButtonType = DialogButtonType.Blue,
                             Text = Localizator.Instance.Get("common.btn.cancel")
                         });
        return dialog;
    }

    private static void Quit()
    {
        Application.Quit();
    }
}
