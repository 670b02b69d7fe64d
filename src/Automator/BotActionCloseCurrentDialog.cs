using System.Collections;

namespace Automator
{
    /// <summary>
    /// Closes the topmost open dialog, as its close button does.
    /// </summary>
    public class BotActionCloseCurrentDialog : BotActionBase
    {
        protected override IEnumerator Run()
        {
            DialogsController.Instance.CloseLastDialog();
            Complete("Close current dialog");
            yield break;
        }
    }
}
