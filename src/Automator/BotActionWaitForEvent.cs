using System;

namespace Automator
{
    /// <summary>
    /// Holds the script until an event of exactly this type is raised; the Bot's broadcast handler
    /// then advances it, so this action raises no completion.
    /// </summary>
    public class BotActionWaitForEvent : IBotAction
    {
        private readonly Type m_eventType;

        public BotActionWaitForEvent(Type eventType)
        {
            m_eventType = eventType;
        }

        public void Execute()
        {
            Bot.Instance.WaitForEvent(m_eventType);
        }
    }
}
