/// <summary>
/// Raised by a dialog each time its CurrentDialogState changes; Self is the dialog, its state already set.
/// </summary>
public class DialogChangedStateEvent : GameEvent
{
    public DialogBase Self;
}
