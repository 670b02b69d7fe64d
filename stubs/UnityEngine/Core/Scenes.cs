// Part of the Unity engine stand-in: scenes. The host registers a builder per scene name; loading a scene
// drops the roots not kept by DontDestroyOnLoad at the end of the frame and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scenes
    {
        private static readonly List<string> s_names = new List<string>();
        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        private static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();

        public static string LoadedName = "";
        public static int LoadedIndex = -1;

        public static void Register(string name, Action build)
        {
            if (!s_names.Contains(name))
            {
                s_names.Add(name);
            }
            s_builders[name] = build;
        }

        public static string NameOf(int index)
        {
            return index >= 0 && index < s_names.Count ? s_names[index] : null;
        }

        // Queues a load for the end of the frame; the operation is done from then on. Additive: the scene's
        // objects are added to the open scene.
        public static AsyncOperation Request(string name, bool additive)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.m_sceneName = name;
            operation.m_additive = additive;
            if (name == null || !s_builders.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered with the host (Host.RegisterScene).");
                operation.Finish();
                return operation;
            }
            s_pending.Add(operation);
            return operation;
        }

        public static void RunPendingLoad()
        {
            AsyncOperation operation = s_pending.Find(o => o.allowSceneActivation);
            if (operation == null)
            {
                return;
            }
            s_pending.Remove(operation);
            Load(operation.m_sceneName, operation.m_additive);
            operation.Finish();
        }

        private static void Load(string name, bool additive)
        {
            if (!additive)
            {
                Lifecycle.DropScene();
                LoadedName = name;
                LoadedIndex = s_names.IndexOf(name);
            }
            Lifecycle.HoldActivation++;
            try
            {
                s_builders[name]();
            }
            catch (Exception e)
            {
                Host.ReportException(e);
            }
            finally
            {
                Lifecycle.HoldActivation--;
            }
            foreach (GameObject root in Lifecycle.SceneRoots())
            {
                Lifecycle.Activate(root);
            }
        }

        public static void Clear()
        {
            s_names.Clear();
            s_builders.Clear();
            s_pending.Clear();
            LoadedName = "";
            LoadedIndex = -1;
        }
    }
}
