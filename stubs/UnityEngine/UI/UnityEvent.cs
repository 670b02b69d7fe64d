// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvent).
// Listeners added in code are kept in a real list and called in order by Invoke.
// Inspector-wired ("persistent") listeners are not modelled: wire them in code with AddListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Holds the runtime listeners. The list is not serialized, as in Unity: a cloned object starts
    /// without the listeners its original got in code.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> m_listeners;

        private List<Delegate> Listeners
        {
            get { return m_listeners ?? (m_listeners = new List<Delegate>()); }
        }

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                Listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            // Removes every registration equal to the given delegate (same target and method).
            Listeners.RemoveAll(d => d.Equals(listener));
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        /// <summary>
        /// Inspector-wired listeners do not exist in the stand-in, so this is always 0.
        /// </summary>
        public int GetPersistentEventCount()
        {
            return 0;
        }

        /// <summary>
        /// A copy of the listeners, so a listener may add or remove listeners while being called.
        /// </summary>
        protected Delegate[] GetListenersSnapshot()
        {
            return m_listeners == null ? new Delegate[0] : m_listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in GetListenersSnapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in GetListenersSnapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in GetListenersSnapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in GetListenersSnapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in GetListenersSnapshot())
            {
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
