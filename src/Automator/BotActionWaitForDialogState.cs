namespace Automator
{
    /// <summary>
    /// Holds the script until a dialog reaches this state; the Bot's DialogChangedStateEvent handler
    /// then advances it, so this action raises no completion. A state reached before Execute is
    /// missed.
    /// </summary>
    public class BotActionWaitForDialogState : IBotAction
    {
        private readonly DialogState m_state;

        public BotActionWaitForDialogState(DialogState state)
        {
            m_state = state;
        }

        public void Execute()
        {
            Bot.Instance.WaitForDialogState = m_state;
        }
    }
}
