using System;
using System.Collections;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

namespace Automator
{
    /// <summary>
    /// An action that does its work from the next frame on, in a coroutine, and then raises
    /// BotActionCompletedEvent. Execute is called from inside event handlers (the Bot advances in
    /// them), so running later keeps the action out of the dispatch that started it.
    /// </summary>
    public abstract class BotActionBase : IBotAction
    {
        /// <summary>
        /// Unscaled seconds a step waits for what it needs (a button, a piece) before it gives up.
        /// </summary>
        protected const float TIMEOUT = 30f;

        private bool m_isTimedOut;

        public void Execute()
        {
            CoroutineExecuter.Execute(RunNextFrame());
        }

        protected abstract IEnumerator Run();

        protected void Complete(string reason)
        {
            EventDispatcher.Instance.Raise(new BotActionCompletedEvent { Reason = reason });
        }

        /// <summary>
        /// True when the last WaitFor ran out of time.
        /// </summary>
        protected bool IsTimedOut
        {
            get { return m_isTimedOut; }
        }

        /// <summary>
        /// Waits frame by frame (unscaled time, so the bot's timeScale does not shorten it) until the
        /// condition holds or TIMEOUT passes; the latter is logged as an error.
        /// </summary>
        protected IEnumerator WaitFor(Func<bool> condition, string what)
        {
            m_isTimedOut = false;
            float waited = 0f;
            while (!condition())
            {
                if (waited >= TIMEOUT)
                {
                    m_isTimedOut = true;
                    Logger.LogErrorFormat("Bot: {0}: gave up waiting for {1}", GetType().Name, what);
                    yield break;
                }
                waited += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        private IEnumerator RunNextFrame()
        {
            yield return null;
            yield return Run();
        }
    }
}
