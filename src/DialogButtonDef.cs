/// <summary>
/// A button added to a dialog: its look and its caption. Unset, it is the orange "OK" button.
/// </summary>
public class DialogButtonDef
{
    private string m_text;

    public DialogButtonType ButtonType = DialogButtonType.Orange;

    public string Text
    {
        get { return m_text ?? Localizator.Instance.Get("common.btn.ok"); }
        set { m_text = value; }
    }
}
