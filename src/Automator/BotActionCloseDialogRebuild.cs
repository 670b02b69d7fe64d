using System.Collections;
using UnityEngine;

namespace Automator
{
    /// <summary>
    /// Answers the open map bubble (DialogRebuild) with the given result, e.g. Cancel to dismiss it.
    /// </summary>
    public class BotActionCloseDialogRebuild : BotActionBase
    {
        private readonly DialogResult m_result;

        public BotActionCloseDialogRebuild(DialogResult result)
        {
            m_result = result;
        }

        protected override IEnumerator Run()
        {
            DialogRebuild dialog = null;
            yield return WaitFor(() => (dialog = Object.FindObjectOfType<DialogRebuild>()) != null, "DialogRebuild");
            if (IsTimedOut)
            {
                yield break;
            }

            dialog.OnClose(m_result);
            Complete("Close DialogRebuild: " + m_result);
        }
    }
}
