// Part of the Unity engine stand-in (no Unity counterpart): the host's handle on the headless engine.
// It runs frames of the player loop, registers scenes, synthesizes prefabs and injects input.
// A frame: queued main-thread actions, Start for new scripts, the 2D physics step (Physics2D), Update,
// coroutines, Invoke timers, TweenUpdate (DOTween), LateUpdate, pending destroys, then a scene load if one
// was asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<Action> s_mainThreadActions = new List<Action>();
        private static readonly List<Exception> s_exceptions = new List<Exception>();

        // Seconds per frame; Time.deltaTime is this times Time.timeScale.
        public static float FrameTime = 1f / 30f;

        // Ticked once per frame after coroutines and Invoke timers, before LateUpdate (the DOTween stand-in).
        public static event Action TweenUpdate;

        // Exceptions thrown by scripts' messages, coroutines and main-thread actions (logged, like Unity does).
        public static IReadOnlyList<Exception> Exceptions
        {
            get { return s_exceptions; }
        }

        public static void RunFrame()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            RunMainThreadActions();

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>(Lifecycle.Behaviours());
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_started && IsRunning(behaviour))
                {
                    behaviour.m_started = true;
                    System.Collections.IEnumerator routine = Messages.Call(behaviour, "Start") as System.Collections.IEnumerator;
                    if (routine != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            Physics2D.Simulate(Time.deltaTime);
            CallAll(behaviours, "Update");

            foreach (MonoBehaviour behaviour in new List<MonoBehaviour>(Lifecycle.Behaviours()))
            {
                foreach (Coroutine coroutine in behaviour.m_coroutines.ToArray())
                {
                    coroutine.Step(false);
                }
            }
            RunInvokes();

            Action tween = TweenUpdate;
            if (tween != null)
            {
                try
                {
                    tween();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }

            CallAll(behaviours, "LateUpdate");
            Lifecycle.RunPendingDestroys();
            Scenes.RunPendingLoad();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        // Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        // Thread-safe: the action runs at the start of the next frame.
        public static void RunOnMainThread(Action action)
        {
            lock (s_mainThreadActions)
            {
                s_mainThreadActions.Add(action);
            }
        }

        // Application.LoadLevel(Async)(name) builds the scene through this (after dropping the old scene's roots).
        public static void RegisterScene(string name, Action build)
        {
            Scenes.Register(name, build);
        }

        // A prefab (outside the scene) named after the asset; see Prefabs.
        public static GameObject SynthesizePrefab(string name)
        {
            return Prefabs.Synthesize(name, true);
        }

        // The same object as SynthesizePrefab, but made directly in the scene (for scene builders):
        // its scripts get Awake/OnEnable once it is complete (at the end of the scene build).
        public static GameObject SynthesizeObject(string name)
        {
            return Prefabs.Synthesize(name, false);
        }

        // Touches for the next frame only (give each frame's phases: Began, Moved..., Ended).
        public static void SetTouches(params Touch[] touches)
        {
            Input.SetNextTouches(touches);
        }

        // Mouse position and left-button state from the next frame on (GetMouseButtonDown/Up follow the changes).
        public static void SetMouse(Vector3 position, bool down)
        {
            Input.SetNextMouse(position, down);
        }

        // The key is down during the next frame (GetKeyDown, GetKey) and up in the one after (GetKeyUp).
        public static void PressKey(KeyCode key)
        {
            Input.PressNextKey(key);
        }

        // The app leaving (paused) or coming back, as Unity tells every active script that has the messages:
        // on leaving OnApplicationFocus(false) then OnApplicationPause(true), on return OnApplicationPause(false)
        // then OnApplicationFocus(true).
        public static void SetPaused(bool paused)
        {
            string[] messages = paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" };
            foreach (string message in messages)
            {
                foreach (MonoBehaviour behaviour in new List<MonoBehaviour>(Lifecycle.Behaviours()))
                {
                    if (IsRunning(behaviour) && Messages.Find(behaviour.GetType(), message, 1) != null)
                    {
                        Messages.Invoke(behaviour, message, message == "OnApplicationPause" ? paused : !paused, false);
                    }
                }
            }
        }

        // Destroys everything (OnDisable/OnDestroy), forgets scenes, time, input and logged exceptions.
        public static void Reset()
        {
            foreach (GameObject root in Lifecycle.SceneRoots())
            {
                Object.DestroyImmediate(root);
            }
            Lifecycle.Clear();
            Scenes.Clear();
            AssetBundle.UnloadAll();
            Time.Reset();
            Input.Reset();
            lock (s_mainThreadActions)
            {
                s_mainThreadActions.Clear();
            }
            s_exceptions.Clear();
            FrameTime = 1f / 30f;
        }

        internal static void ReportException(Exception e)
        {
            s_exceptions.Add(e);
            Debug.LogException(e);
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return !behaviour.m_destroyed && behaviour.m_awoken && behaviour.isActiveAndEnabled && Lifecycle.IsLive(behaviour.gameObject);
        }

        private static void CallAll(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_started && IsRunning(behaviour))
                {
                    Messages.Call(behaviour, message);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (MonoBehaviour behaviour in new List<MonoBehaviour>(Lifecycle.Behaviours()))
            {
                foreach (MonoBehaviour.InvokeTimer timer in behaviour.m_invokes.ToArray())
                {
                    if (behaviour.m_destroyed || timer.Due > Time.time || !behaviour.m_invokes.Contains(timer))
                    {
                        continue;
                    }
                    if (timer.Repeat > 0f)
                    {
                        timer.Due += timer.Repeat;
                    }
                    else
                    {
                        behaviour.m_invokes.Remove(timer);
                    }
                    Messages.Invoke(behaviour, timer.Method, null, true);
                }
            }
        }

        private static void RunMainThreadActions()
        {
            Action[] actions;
            lock (s_mainThreadActions)
            {
                actions = s_mainThreadActions.ToArray();
                s_mainThreadActions.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }
    }
}
