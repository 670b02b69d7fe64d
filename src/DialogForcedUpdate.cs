/*
 * Shows an update prompt when the updates manager reports a pending forced update whose action is
 * Soft or Forced. ShowIfPendingUpdateExists picks the message text by action and builds a dialog
 * with an update button. For Forced it also adds a quit button and makes the close button quit the
 * application. A static flag shared across calls stops a second dialog from opening until the
 * first one finishes its hide animation.
 */
using Backend;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using Logger = Sellevo.Core.Logger;

public static class DialogForcedUpdate
{
    /// <summary>
    /// Set when a dialog is shown and cleared by that dialog's EndHideAnimation callback; while it
    /// is true, further calls return false.
    /// </summary>
    private static bool s_isDialogOnScreen = false;

    private static void VisitAppstorePage()
    {
        StandardDialogsFactory.ShowWithTitleMessageAndOk("[DEBUG]", "Market page will be showed here");
    }

    private static void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Returns true only when it opened a dialog. Returns false when no update is pending, when the
    /// action is Skip or Nothing, or when a dialog is already on screen.
    /// </summary>
    public static bool ShowIfPendingUpdateExists()
    {
        ForcedUpdateDef pendingUpdate = UpdatesManager.Instance.PendingForcedUpdate;
        if (pendingUpdate == null || pendingUpdate.Action == ForcedUpdateAction.Skip || pendingUpdate.Action == ForcedUpdateAction.Nothing)
        {
            Logger.Log("DialogForcedUpdate: skip, no updates");
            return false;
        }

        if (s_isDialogOnScreen)
        {
            Logger.Log("DialogForcedUpdate: dialog already on screen, skipping");
            return false;
        }

        Logger.Log("DialogForcedUpdate: show, " + pendingUpdate.Action);
        s_isDialogOnScreen = true;

        // Stays empty for an action that is neither Soft nor Forced.
        string messageText = string.Empty;
        if (pendingUpdate.Action == ForcedUpdateAction.Soft)
        {
            messageText = pendingUpdate.SoftMessage;
        }
        else if (pendingUpdate.Action == ForcedUpdateAction.Forced)
        {
            messageText = pendingUpdate.ForcedMessage;
        }

        DialogButtonDef btnUpdate = new DialogButtonDef()
        {
            ButtonType = DialogButtonType.Orange,
            Text = Localizator.Instance.Get("dlg.forced.update.btn.update")
        };
        DialogButtonDef btnClose = new DialogButtonDef()
        {
            ButtonType = DialogButtonType.Blue,
            Text = Localizator.Instance.Get("common.btn.quit")
        };

        UnityAction action = () => { VisitAppstorePage(); };
        UnityAction quitAction = () => { Quit(); };

        DialogMessageBox dialog = DialogMessageBox.CreateAndShow();
        dialog.AddTitle(Localizator.Instance.Get("dlg.forced.update.title"));
        dialog.SetMessage(messageText);
        dialog.SetMessageAlignment(TextAnchor.MiddleCenter);
        dialog.AddNewButton(btnUpdate, action);

        // Only the Forced case gets a quit button and a close-button callback that quits; a Soft
        // dialog closes without leaving the application.
        if (pendingUpdate.Action == ForcedUpdateAction.Forced)
        {
            dialog.SetCallbackOnCloseButton(() =>
            {
                Quit();
            });
            dialog.AddNewButton(btnClose, quitAction);
        }

        // The flag is cleared after the hide animation rather than on a button press, so the next
        // call can show a dialog only once this one is fully gone.
        dialog.SetCallbackOnEvent(DialogState.EndHideAnimation, () => s_isDialogOnScreen = false);
        return true;
    }
}
