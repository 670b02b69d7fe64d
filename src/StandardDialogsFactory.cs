/*
 * Builds common message boxes on top of DialogMessageBox and returns each box, so callers can
 * chain further setup. Titles and messages come from Localizator keys unless they are passed in.
 */
using UnityEngine.Events;

public static class StandardDialogsFactory
{
    public static DialogMessageBox ShowError(string message)
    {
        // An error box is the title, message and OK box with the localized error title.
        return ShowWithTitleMessageAndOk(Localizator.Instance.Get("common.title.error"), message);
    }

    public static DialogMessageBox ShowNoInternetError(System.Action callback = null)
    {
        return DialogMessageBox.CreateAndShow()
            .AddTitle(Localizator.Instance.Get("internet.dialog.title"))
            .SetMessage(Localizator.Instance.Get("internet.dialog.unsuccessConnection.message"))
            .AddButton(new DialogButtonDef { ButtonType = DialogButtonType.Orange })
            .AddCallbackOnEvent(DialogState.EndHideAnimation, () =>
                                                                  {
                                                                      // The optional callback runs only after the dialog
                                                                      // has finished hiding; a null callback is skipped.
                                                                      if (callback != null)
                                                                      {
                                                                          callback();
                                                                      }
                                                                  });
    }

    public static DialogMessageBox ShowWithTitleMessageAndOk(string title, string message)
    {
        DialogMessageBox res = DialogMessageBox.CreateAndShow();
        // A default button definition supplies the single button.
        res.AddTitle(title)
            .SetMessage(message)
            .AddNewButton((new DialogButtonDef()));

        return res;
    }
}
