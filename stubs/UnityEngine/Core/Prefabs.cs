// Part of the Unity engine stand-in: synthesized prefabs. Without the game's scene and prefab files, a prefab
// is made up from its name: a GameObject carrying the game's script of that name (if there is one), whose
// empty serialized references to GameObjects and components get child objects named after the field,
// a few levels deep. Arrays and lists stay empty.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        private const int Depth = 3;
        private static Dictionary<string, Type> s_scripts;
        private static int s_assemblyCount;

        public static GameObject Synthesize(string name, bool prefab)
        {
            bool wasBuildingPrefab = Lifecycle.BuildingPrefab;
            Lifecycle.BuildingPrefab = prefab;
            Lifecycle.HoldActivation++;
            GameObject go = null;
            try
            {
                go = new GameObject(name, true);
                Type script = FindScript(name);
                if (script != null)
                {
                    Fill(go.AddComponent(script), Depth);
                }
            }
            finally
            {
                Lifecycle.BuildingPrefab = wasBuildingPrefab;
                Lifecycle.HoldActivation--;
            }
            Lifecycle.Activate(go);
            return go;
        }

        // The game's MonoBehaviour class of that name, from any loaded assembly (the game's first).
        public static Type FindScript(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_scripts == null || assemblies.Length != s_assemblyCount)
            {
                TryLoad("Assembly-CSharp");
                assemblies = AppDomain.CurrentDomain.GetAssemblies();
                s_assemblyCount = assemblies.Length;
                s_scripts = new Dictionary<string, Type>();
                foreach (Assembly assembly in assemblies)
                {
                    foreach (Type type in Types(assembly))
                    {
                        if (type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && typeof(MonoBehaviour).IsAssignableFrom(type))
                        {
                            Type known;
                            bool better = !s_scripts.TryGetValue(type.Name, out known)
                                || (Cloner.IsStandIn(known.Assembly) && !Cloner.IsStandIn(assembly))
                                || (known.Namespace != null && type.Namespace == null);
                            if (better)
                            {
                                s_scripts[type.Name] = type;
                            }
                        }
                    }
                }
            }
            Type found;
            return s_scripts.TryGetValue(name, out found) ? found : null;
        }

        private static void TryLoad(string assemblyName)
        {
            try
            {
                Assembly.Load(assemblyName);
            }
            catch (Exception)
            {
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        private static void Fill(Component component, int depth)
        {
            if (!(component is MonoBehaviour) || depth <= 0)
            {
                return;
            }
            foreach (FieldInfo field in Cloner.SerializedFields(component.GetType(), false))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || !IsFillable(type))
                {
                    continue;
                }
                GameObject child = new GameObject(field.Name, true);
                child.transform.SetParent(component.transform, false);
                if (type == typeof(GameObject))
                {
                    field.SetValue(component, child);
                    continue;
                }
                Component part = child.AddComponent(type);
                field.SetValue(component, part);
                Fill(part, depth - 1);
            }
        }

        private static bool IsFillable(Type type)
        {
            if (type == typeof(GameObject))
            {
                return true;
            }
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }
    }
}
