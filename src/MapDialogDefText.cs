/*
 * Shows a Hello-mode map dialog with this object's text, an optional button label and the state to
 * force on close, all passed to the base CreateAndShow.
 */
using UnityEngine;

public class MapDialogDefText : MapDialogDef
{
    [SerializeField, Header("Hint: Leave empty to hide button")]
    private string m_buttonText;

    [SerializeField]
    private FsmState m_forceTransitionsToStateOnClose = FsmState.None;

    public FsmState ForceTransitionsToStateOnClose
    {
        get { return m_forceTransitionsToStateOnClose; }
    }

    public override void Show()
    {
        var def = new DialogRebuildDef
        {
            Mode = DialogRebuildMode.Hello,
            Text = m_text, 
            BtnText = m_buttonText,
            ForceTransitionsToStateOnClose = m_forceTransitionsToStateOnClose
        };
        CreateAndShow(ref def);
    }
}
