// Stands in for the Unity engine: AndroidJavaObject and AndroidJavaClass (the bridge to Java on Android).
// There is no Java side here. A static call reaches a stand-in for the Java class when one is loaded: a
// public static method of that name on a .NET class whose full name is the Java class name (for example
// sellevo.core.common.ResourcesHelper in the plug-in stand-ins). Other calls do nothing and answer the
// default value.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { CallStandIn(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = CallStandIn(methodName, args);
            return result is T ? (T)result : default(T);
        }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }

        private object CallStandIn(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                MethodInfo method = type == null ? null : Array.Find(type.GetMethods(BindingFlags.Public | BindingFlags.Static),
                    m => m.Name == methodName && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    return method.Invoke(null, args);
                }
            }
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
