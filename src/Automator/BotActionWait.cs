using System.Collections;
using UnityEngine;

namespace Automator
{
    /// <summary>
    /// A fixed pause in real time: it does not follow the timeScale the bot plays at.
    /// </summary>
    public class BotActionWait : BotActionBase
    {
        private readonly float m_seconds;

        public BotActionWait(float seconds)
        {
            m_seconds = seconds;
        }

        protected override IEnumerator Run()
        {
            float waited = 0f;
            while (waited < m_seconds)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }
            Complete("Wait " + m_seconds + " s");
        }
    }
}
