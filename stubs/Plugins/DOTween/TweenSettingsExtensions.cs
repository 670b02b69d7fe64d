// Stands in for DOTween (DG.Tweening): TweenSettingsExtensions (the chained Set*/On* settings and the
// sequence building calls) and TweenExtensions (controls on a tween: Kill).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>An id (any object: int, string, ...) for DOTween.Kill(id) and DOTween.IsTweening(id).</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.m_id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_ease = ease;
            t.m_easeCurve = null;
            return t;
        }

        /// <summary>Ease along a curve, whose time range is stretched over the tween's duration.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.m_easeCurve = animCurve;
            return t;
        }

        /// <summary>Number of loops (-1 = infinite), played from the start each time.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, LoopType.Restart);
        }

        /// <summary>Ignored on a tween already nested in a sequence (the sequence's timeline is laid out).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.m_sequenceParent != null)
            {
                return t;
            }
            t.m_loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.m_loopType = loopType;
            return t;
        }

        /// <summary>The end value is added to the start value instead of replacing it.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.m_isRelative = isRelative;
            return t;
        }

        /// <summary>The object the tween belongs to: DOTween.Kill(target) and DOKill find it, and it dies with the target.</summary>
        internal static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.m_target = target;
            return t;
        }

        /// <summary>Called once, on the tween's first update.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onStart = action;
            return t;
        }

        /// <summary>Called when the tween has played all its loops (or is completed by Kill(complete)).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onComplete = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Insert(s.m_duration, t);
        }

        /// <summary>Adds a tween at the same time as the last tween appended, joined or inserted.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            return s.Insert(s.LastTweenStart, t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.AddTween(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        /// <summary>Adds a pause at the start: everything already in the sequence moves later.</summary>
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.PrependInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.InsertCallback(s.m_duration, callback);
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.AddCallback(atPosition, callback);
            return s;
        }

        /// <summary>Path options: close the path back to its start, and axes along which the target doesn't move.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> SetOptions(this TweenerCore<Vector3, Path, PathOptions> t, bool closePath,
            AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
        {
            t.m_options.isClosedPath = closePath;
            t.m_options.lockPositionAxis = lockPosition;
            t.m_options.lockRotationAxis = lockRotation;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween (and, for a sequence, what it holds); complete: first jumps to its end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            if (complete)
            {
                t.CompleteNow();
            }
            t.KillNow();
        }
    }

    /// <summary>Append called as a plain static method (SequenceExtensions.Append(sequence, tween)), as the game does once.</summary>
    public static class SequenceExtensions
    {
        public static Sequence Append(Sequence s, Tween t)
        {
            return s.Append(t);
        }
    }
}
