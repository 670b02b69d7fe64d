using System.Collections;

namespace Automator
{
    /// <summary>
    /// Completes once the game accepts input again (InputController), e.g. after a placed piece's
    /// flight and matches or a closing dialog.
    /// </summary>
    public class BotActionWaitForInputEnabled : BotActionBase
    {
        protected override IEnumerator Run()
        {
            yield return WaitFor(() => InputController.Instance.InputEnabled, "input enabled");
            if (!IsTimedOut)
            {
                Complete("Input enabled");
            }
        }
    }
}
