// Stands in for the Unity engine's UnityEngine.GameObject: a named, taggable holder of components in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components sit in a list whose first entry is the Transform or RectTransform made in the
    /// constructor, so lookups go in add order and a query for Component returns the Transform.
    /// Child searches walk m_transform.m_children depth first and, unless includeInactive is set,
    /// skip the whole subtree of an object that is not activeInHierarchy. Parent searches pass over
    /// inactive objects but keep climbing.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_prefab;
        internal bool m_keepOnLoad;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_prefab = Lifecycle.BuildingPrefab;
            m_transform = rectTransform ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Lifecycle.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Any int is stored here; Unity keeps layers in the range 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_tag; }
            // Any string is stored and null becomes "Untagged"; Unity throws when the tag is not
            // defined in the project's tag list.
            set { m_tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            Lifecycle.ActiveChanged(this, wasActive);
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.SetActiveRecursively(state);
            }
            SetActive(state);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectOwn(result);
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return Filter(GetComponents<Component>(), type);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Filter(GetComponentsInChildren<Component>(includeInactive), type);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.activeInHierarchy)
                {
                    T found = t.m_gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.activeInHierarchy)
                {
                    Component found = t.m_gameObject.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Transform t in m_transform.SelfAndDescendants())
            {
                if (t.m_gameObject.activeInHierarchy)
                {
                    received |= Messages.SendToObject(t.m_gameObject, methodName, parameter);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            return Lifecycle.FindGameObject(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that no object carries, defined or not, gives an empty array here; Unity throws
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Lifecycle.SceneObjects(false).FindAll(go => go.m_tag == tag).ToArray();
        }

        private void CollectOwn<T>(List<T> result)
        {
            foreach (Component component in m_components)
            {
                if (component is T)
                {
                    result.Add((T)(object)component);
                }
            }
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(result);
            foreach (Transform child in m_transform.m_children)
            {
                child.m_gameObject.CollectInChildren(result, includeInactive);
            }
        }

        private static Component[] Filter(Component[] components, Type type)
        {
            return Array.FindAll(components, c => type.IsInstanceOfType(c));
        }
    }
}
