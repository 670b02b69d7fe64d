// Part of the Unity engine stand-in: the registry of live GameObjects and the rules of a component's life
// (Awake/OnEnable on AddComponent and activation, OnDisable, Destroy at the end of the frame with OnDestroy,
// DontDestroyOnLoad, FindObjectsOfType and GameObject.Find).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private sealed class PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> s_pendingDestroys = new List<PendingDestroy>();

        // While a prefab is being synthesized, new GameObjects are prefabs (outside the scene, never awoken).
        public static bool BuildingPrefab;

        // While a scene is being built or a hierarchy cloned, Awake/OnEnable wait until the whole thing exists.
        public static int HoldActivation;

        public static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        public static bool IsLive(GameObject go)
        {
            return go != null && !go.m_destroyed && !go.transform.root.m_gameObject.m_prefab;
        }

        public static List<MonoBehaviour> Behaviours()
        {
            return s_behaviours;
        }

        // Live (scene) GameObjects in creation order; only the active ones unless includeInactive.
        public static List<GameObject> SceneObjects(bool includeInactive)
        {
            return s_objects.FindAll(go => IsLive(go) && (includeInactive || go.activeInHierarchy));
        }

        public static List<GameObject> SceneRoots()
        {
            return s_objects.FindAll(go => IsLive(go) && go.transform.m_parent == null);
        }

        public static Component AddComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + type + " is not a concrete component type");
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }
            if (typeof(Canvas).IsAssignableFrom(type))
            {
                // Unity gives a Canvas a RectTransform.
                MakeRectTransform(go);
            }
            foreach (Type required in RequiredComponents(type))
            {
                if (go.GetComponent(required) == null)
                {
                    AddComponent(go, required);
                }
            }
            Component component = Create(go, type);
            if (HoldActivation == 0 && IsLive(go) && go.activeInHierarchy)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    Awaken(behaviour);
                }
            }
            return component;
        }

        // Attaches a new component without any message.
        public static Component Create(GameObject go, Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = go;
            go.m_components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                s_behaviours.Add(behaviour);
            }
            return component;
        }

        private static IEnumerable<Type> RequiredComponents(Type type)
        {
            foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { attribute.m_Type0, attribute.m_Type1, attribute.m_Type2 })
                {
                    if (required != null && required != type)
                    {
                        yield return required;
                    }
                }
            }
        }

        // Unity swaps a GameObject's Transform for a RectTransform when a UI part is added.
        public static RectTransform MakeRectTransform(GameObject go)
        {
            RectTransform existing = go.transform as RectTransform;
            if (existing != null)
            {
                return existing;
            }
            Transform old = go.transform;
            RectTransform rect = new RectTransform();
            rect.m_gameObject = go;
            rect.m_localRotation = old.m_localRotation;
            rect.m_localScale = old.m_localScale;
            rect.m_parent = old.m_parent;
            rect.m_children.AddRange(old.m_children);
            foreach (Transform child in rect.m_children)
            {
                child.m_parent = rect;
            }
            if (old.m_parent != null)
            {
                List<Transform> siblings = old.m_parent.m_children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            go.m_components[0] = rect;
            go.m_transform = rect;
            rect.LocalPos = old.m_localPosition;
            old.m_destroyed = true;
            return rect;
        }

        // Awake, then OnEnable if the behaviour is enabled; used when a behaviour first finds itself active.
        private static void Awaken(MonoBehaviour behaviour)
        {
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.m_onEnableCalled && !behaviour.m_destroyed && behaviour.isActiveAndEnabled)
            {
                behaviour.m_onEnableCalled = true;
                Messages.Call(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.m_onEnableCalled)
            {
                behaviour.m_onEnableCalled = false;
                Messages.Call(behaviour, "OnDisable");
            }
        }

        // Awake/OnEnable for every behaviour of an active, live hierarchy that hasn't had them yet.
        public static void Activate(GameObject go)
        {
            if (!IsLive(go) || !go.activeInHierarchy || HoldActivation > 0)
            {
                return;
            }
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.m_destroyed && go.activeInHierarchy)
                {
                    Awaken(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf)
                {
                    Activate(child.m_gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants())
            {
                foreach (Component component in t.m_gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        Disable(behaviour);
                        behaviour.StopAllCoroutines();
                    }
                }
            }
        }

        public static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Activate(go);
            }
            else if (wasActive && !isActive)
            {
                Deactivate(go);
            }
        }

        public static void ParentChanged(Transform transform, bool wasActive)
        {
            ActiveChanged(transform.m_gameObject, wasActive);
        }

        public static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mono = behaviour as MonoBehaviour;
            if (mono == null || !mono.m_awoken || mono.m_gameObject == null || !mono.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (mono.enabled)
            {
                Awaken(mono);
            }
            else
            {
                Disable(mono);
            }
        }

        public static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            s_pendingDestroys.Add(new PendingDestroy { Target = obj, Due = Time.time + delay });
        }

        // Called at the end of each frame: destroys what was scheduled and is due.
        public static void RunPendingDestroys()
        {
            List<PendingDestroy> due = s_pendingDestroys.FindAll(p => p.Due <= Time.time);
            s_pendingDestroys.RemoveAll(p => p.Due <= Time.time);
            foreach (PendingDestroy pending in due)
            {
                DestroyNow(pending.Target);
            }
        }

        public static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(component);
                return;
            }
            // Any other kind of object is only flagged as destroyed, with no OnDisable or
            // OnDestroy; Unity sends those messages to a ScriptableObject it destroys.
            obj.m_destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<Transform> all = go.transform.SelfAndDescendants().ToList();
            foreach (Transform t in all)
            {
                foreach (Component component in t.m_gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        Disable(behaviour);
                    }
                }
            }
            foreach (Transform t in all)
            {
                foreach (Component component in t.m_gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.m_awoken)
                    {
                        Messages.Call(behaviour, "OnDestroy");
                    }
                }
            }
            if (go.transform.m_parent != null)
            {
                go.transform.m_parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            foreach (Transform t in all)
            {
                foreach (Component component in t.m_gameObject.m_components)
                {
                    Forget(component);
                }
                t.m_gameObject.m_destroyed = true;
                s_objects.Remove(t.m_gameObject);
            }
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Disable(behaviour);
                if (behaviour.m_awoken)
                {
                    Messages.Call(behaviour, "OnDestroy");
                }
            }
            if (component.m_gameObject != null)
            {
                component.m_gameObject.m_components.Remove(component);
            }
            Forget(component);
        }

        private static void Forget(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.m_coroutines.Clear();
                behaviour.m_invokes.Clear();
                s_behaviours.Remove(behaviour);
            }
            component.m_destroyed = true;
        }

        /// <summary>
        /// This marks the root of the object's hierarchy, so a child, or a component on a child,
        /// keeps its whole root. Unity instead applies DontDestroyOnLoad only to root objects and
        /// components on them, and warns for any other.
        /// </summary>
        public static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (go == null && component != null)
            {
                go = component.gameObject;
            }
            if (go != null)
            {
                go.transform.root.m_gameObject.m_keepOnLoad = true;
            }
        }

        // Destroys the scene's roots that weren't kept by DontDestroyOnLoad (a new scene is being loaded).
        public static void DropScene()
        {
            foreach (GameObject root in SceneRoots())
            {
                if (!root.m_keepOnLoad)
                {
                    DestroyNow(root);
                }
            }
            s_pendingDestroys.RemoveAll(p => Object.IsNull(p.Target));
        }

        public static List<Object> FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in SceneObjects(false))
            {
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component component in go.m_components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        result.Add(component);
                    }
                }
            }
            return result;
        }

        // GameObject.Find: an active scene object by name, or by a path of names ("/Root/Child" starts at a root).
        public static GameObject FindGameObject(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            foreach (GameObject go in SceneObjects(false))
            {
                if (MatchesPath(go.transform, parts, fromRoot))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.m_gameObject.name != parts[i])
                {
                    return false;
                }
                t = t.m_parent;
            }
            return !fromRoot || t == null;
        }

        // Host.Reset: forgets every object without calling any message.
        public static void Clear()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                foreach (Component component in go.m_components)
                {
                    Forget(component);
                }
                go.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroys.Clear();
            HoldActivation = 0;
            BuildingPrefab = false;
        }
    }
}
