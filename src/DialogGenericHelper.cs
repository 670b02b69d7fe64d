using UnityEngine.Events;

/// <summary>
/// Chainable setup of a DialogGeneric2: each method returns the dialog it was given.
/// </summary>
public static class DialogGenericHelper
{
    public static T AddTitle<T>(this T dialog, string title) where T : DialogGeneric2
    {
        dialog.SetTitle(title);
        return dialog;
    }

    /// <summary>
    /// See DialogGeneric2.AddNewButton: the button closes the dialog; its callback runs after the hide,
    /// or at once when isCallbackAfterHide is false.
    /// </summary>
    public static T AddButton<T>(this T dialog, DialogButtonDef buttonDef, UnityAction callback = null, bool isCallbackAfterHide = true) where T : DialogGeneric2
    {
        dialog.AddNewButton(buttonDef, callback, isCallbackAfterHide);
        return dialog;
    }

    public static T AddCallbackOnCloseButton<T>(this T dialog, UnityAction callback) where T : DialogGeneric2
    {
        dialog.SetCallbackOnCloseButton(callback);
        return dialog;
    }
}
