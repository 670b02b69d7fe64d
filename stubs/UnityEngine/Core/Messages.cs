// Part of the Unity engine stand-in: finds and calls a script's message methods (Awake, Start, Update, Invoke
// and SendMessage targets) by name through reflection, public or not, declared on the class or a base class.
// Like Unity, an exception thrown by a message is logged and the loop goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking no argument or one argument (argCount -1: either).
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            MethodInfo found;
            if (s_cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name == name && !method.IsGenericMethodDefinition
                        && (count == argCount || (argCount < 0 && count <= 1)))
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_cache[key] = found;
            return found;
        }

        public static bool Has(MonoBehaviour behaviour, string name)
        {
            return Find(behaviour.GetType(), name, 0) != null;
        }

        // Calls a parameterless message if the script has it; returns what it returned (an IEnumerator for coroutines).
        public static object Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = Find(behaviour.GetType(), name, 0);
            return method == null ? null : Run(behaviour, method, null);
        }

        // Invoke/StartCoroutine(string)/SendMessage: the method with that name, given the value if it takes one.
        public static object Invoke(MonoBehaviour behaviour, string name, object value, bool logMissing)
        {
            MethodInfo method = Find(behaviour.GetType(), name, -1);
            if (method == null)
            {
                if (logMissing)
                {
                    Debug.LogError("Trying to call method " + behaviour.GetType().Name + "." + name + " couldn't be called.");
                }
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            return Run(behaviour, method, args);
        }

        public static bool SendToObject(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.m_destroyed && Find(behaviour.GetType(), name, -1) != null)
                {
                    received = true;
                    Invoke(behaviour, name, value, false);
                }
            }
            return received;
        }

        private static object Run(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Host.ReportException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
