// Stands in for the Unity engine's coroutine types: YieldInstruction, Coroutine and WaitForSeconds.
// A Coroutine steps its enumerator once per frame (Host.RunFrame) until what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Coroutine keeps a stack of enumerators: a yielded IEnumerator is pushed and run in the
    /// same step, and a finished one is popped. Any other yielded value parks the routine until
    /// WaitIsOver reports it over on a later frame's Step.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private readonly IEnumerator m_routine;
        private object m_waitingFor;
        private float m_resumeAt;
        private int m_lastStepFrame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
            m_stack.Push(routine);
        }

        // The iterator method's name, for StopCoroutine(string).
        internal string MethodName
        {
            get
            {
                string typeName = m_routine.GetType().Name;
                int start = typeName.IndexOf('<');
                int end = typeName.IndexOf('>');
                return start >= 0 && end > start ? typeName.Substring(start + 1, end - start - 1) : typeName;
            }
        }

        internal bool Runs(IEnumerator routine)
        {
            return ReferenceEquals(m_routine, routine);
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Runs the enumerator on to its next yield, unless what it waits for isn't over (first: started just now).
        internal void Step(bool first)
        {
            if (m_done || (!first && (m_lastStepFrame == Time.frameCount || !WaitIsOver())))
            {
                return;
            }
            m_lastStepFrame = Time.frameCount;
            m_waitingFor = null;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.ReportException(e);
                    Stop();
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    m_stack.Push(nested);
                    continue;
                }
                Wait(yielded);
                return;
            }
            Stop();
        }

        private void Wait(object yielded)
        {
            m_waitingFor = yielded;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                m_resumeAt = Time.time + seconds.m_seconds;
            }
        }

        private bool WaitIsOver()
        {
            object waiting = m_waitingFor;
            if (waiting is WaitForSeconds)
            {
                return Time.time >= m_resumeAt;
            }
            Coroutine other = waiting as Coroutine;
            if (other != null)
            {
                return other.m_done;
            }
            AsyncOperation operation = waiting as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            WWW www = waiting as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            // Anything else yielded, null included, resumes at the next frame's step; Unity holds
            // a WaitForEndOfFrame until the end of the current frame.
            return true;
        }
    }
}
