// Stands in for the Unity engine's UnityEngine.Object: the base of everything the engine owns
// (names, instance ids, fake null after Destroy, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object a counting instance id that also serves as its hash. A destroyed object
    /// equals null in ==, in Equals and in the bool conversion. Instantiate, Destroy and the find
    /// calls are passed on to Cloner and Lifecycle.
    /// </summary>
    public class Object
    {
        private static int s_nextId;
        private int m_instanceId = ++s_nextId;
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        // The same object; a destroyed object also equals null.
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A copy made by MemberwiseClone becomes an object of its own.
        internal void NewIdentity()
        {
            m_instanceId = ++s_nextId;
            m_destroyed = false;
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_destroyed;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Lifecycle.KeepOnLoad(target);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Lifecycle.FindObjectsOfType(type).ToArray();
        }
    }
}
