// Stands in for the Unity engine's UnityEngine.MonoBehaviour: the base of scripts, with coroutines and Invoke timers.
// The player loop (Host.RunFrame) calls their messages (Awake, Start, Update, ...) found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a script's coroutines and Invoke timers in lists that the stop and cancel methods
    /// search by routine, by method name, or all at once; StartCoroutine warns and returns null
    /// when the object is inactive.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnableCalled;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<InvokeTimer> m_invokes = new List<InvokeTimer>();

        internal sealed class InvokeTimer
        {
            public string Method;
            public float Due;
            public float Repeat;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            m_coroutines.Add(coroutine);
            coroutine.Step(true);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.Invoke(this, methodName, value, true);
            IEnumerator routine = result as IEnumerator;
            return routine != null ? StartCoroutine(routine) : null;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                if (coroutine.Runs(routine))
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                if (coroutine.MethodName == methodName)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            m_invokes.Add(new InvokeTimer { Method = methodName, Due = Time.time + time, Repeat = -1f });
        }

        /// <summary>
        /// A repeatRate of zero or less is stored as given; Unity rejects such a rate with an
        /// exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_invokes.Add(new InvokeTimer { Method = methodName, Due = Time.time + time, Repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            m_invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            m_invokes.RemoveAll(i => i.Method == methodName);
        }

        public bool IsInvoking()
        {
            return m_invokes.Count > 0;
        }

        public bool IsInvoking(string methodName)
        {
            return m_invokes.Exists(i => i.Method == methodName);
        }

    }
}
