// Stands in for DOTween (DG.Tweening): the DOTween class, which makes tweens and sequences, keeps the
// running ones and plays them once per frame from the engine stand-in's player loop
// (UnityEngine.Host.TweenUpdate) with Time.deltaTime, and kills them by id or target.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Top-level tweens; a tween nested in a sequence is played by the sequence and leaves this list.
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static int s_lastFrame;

        /// <summary>A new empty sequence, playing from the next update.</summary>
        public static DG.Tweening.Sequence Sequence()
        {
            DG.Tweening.Sequence sequence = new DG.Tweening.Sequence();
            Add(sequence);
            return sequence;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, FloatPlugin.Instance);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, Vector2Plugin.Instance);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, ColorPlugin.Instance);
        }

        /// <summary>Tweens only the alpha of a colour.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> tween = Create(getter, setter, new Color(0f, 0f, 0f, endValue), duration, ColorPlugin.Instance);
            tween.m_options.alphaOnly = true;
            return tween;
        }

        /// <summary>
        /// Kills the running tweens whose id or target is targetOrId (nested tweens are left to their
        /// sequence). complete: each is first sent to its end state and its OnComplete fires (a
        /// sequence's inner callbacks don't; an infinitely looping tween is only killed).
        /// Returns how many were killed.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.m_active || tween.m_sequenceParent != null || !Matches(tween, targetOrId))
                {
                    continue;
                }
                if (complete)
                {
                    tween.CompleteNow();
                }
                tween.KillNow();
                count++;
            }
            return count;
        }

        /// <summary>True if a running tween has this id or target.</summary>
        public static bool IsTweening(object targetOrId)
        {
            if (targetOrId == null)
            {
                return false;
            }
            foreach (Tween tween in s_tweens)
            {
                if (tween.m_active && !tween.m_complete && tween.m_sequenceParent == null && Matches(tween, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        internal static TweenerCore<T1, T2, TPlugOptions> Create<T1, T2, TPlugOptions>(DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, TweenPlugin<T1, T2, TPlugOptions> plugin) where TPlugOptions : struct
        {
            TweenerCore<T1, T2, TPlugOptions> tween = new TweenerCore<T1, T2, TPlugOptions>(getter, setter, endValue, duration, plugin);
            Add(tween);
            return tween;
        }

        /// <summary>Runs a tween callback; like DOTween's safe mode, an exception in it is logged and play goes on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Add(Tween tween)
        {
            ForgetTweensAfterReset();
            s_tweens.Add(tween);
            // Subscribe (exactly once) whenever a tween is made: Host.Reset may have cleared the event.
            Host.TweenUpdate -= Update;
            Host.TweenUpdate += Update;
        }

        // Host.Reset (between tests) destroys everything and starts the frame count again: the tweens
        // made before it belong to the old world and are dropped, without callbacks.
        private static void ForgetTweensAfterReset()
        {
            if (Time.frameCount < s_lastFrame)
            {
                foreach (Tween tween in s_tweens)
                {
                    tween.KillNow();
                }
                s_tweens.Clear();
            }
            s_lastFrame = Time.frameCount;
        }

        private static bool Matches(Tween tween, object targetOrId)
        {
            return Equals(targetOrId, tween.m_id) || ReferenceEquals(targetOrId, tween.m_target);
        }

        // One frame: every tween that was running when the frame began moves on by Time.deltaTime
        // (tweens made during this update start on the next one).
        private static void Update()
        {
            ForgetTweensAfterReset();
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.m_active || tween.m_sequenceParent != null)
                {
                    continue;
                }
                if (tween.IsTargetDestroyed())
                {
                    tween.KillNow();
                    continue;
                }
                tween.AdvanceBy(deltaTime, true);
            }
            s_tweens.RemoveAll(tween => !tween.m_active || tween.m_sequenceParent != null);
        }
    }
}
