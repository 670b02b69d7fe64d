using System.Collections;
using Sellevo.Core;

namespace Automator
{
    /// <summary>
    /// Writes a marker to the log, so a stalled run shows how far it got.
    /// </summary>
    public class BotActionPrintToLog : BotActionBase
    {
        private readonly string m_message;

        public BotActionPrintToLog(string message)
        {
            m_message = message;
        }

        protected override IEnumerator Run()
        {
            Logger.Log("Bot: " + m_message);
            Complete("Print to log");
            yield break;
        }
    }
}
