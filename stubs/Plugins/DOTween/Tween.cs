// Stands in for DOTween (DG.Tweening): Tween, the base of tweeners and sequences, and Tweener.
// The play head logic lives here: start values taken on the first update, loops (Restart/Yoyo),
// OnStart/OnComplete, completion, kill, and DOTween's "safe mode" (a tween whose target was
// destroyed, or whose getter/setter throws, is killed quietly instead of breaking the frame).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Anything that plays over time: a Tweener (one value) or a Sequence (a timeline of tweens and callbacks).</summary>
    public abstract class Tween
    {
        // Times closer than this count as equal, so float sums of frame times and intervals don't
        // leave a loop or a nested tween a hair short of its end.
        internal const float Epsilon = 0.0001f;

        internal object m_id;
        internal object m_target;
        internal float m_duration;                      // one loop, in seconds
        internal int m_loops = 1;                       // -1 = infinite
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease;
        internal AnimationCurve m_easeCurve;
        internal bool m_isRelative;
        internal TweenCallback m_onStart;
        internal TweenCallback m_onComplete;
        internal Sequence m_sequenceParent;             // set once the tween is nested in a sequence

        internal bool m_active = true;                  // false once killed
        internal bool m_startupDone;                    // start values taken
        internal bool m_started;                        // OnStart fired
        internal bool m_complete;
        internal int m_completedLoops;
        internal float m_position;                      // play head inside the current loop
        internal bool m_loopEntered;                    // the current loop was rendered at least once

        internal Tween()
        {
        }

        /// <summary>Length of all loops (an infinite tween counts one loop, as it does inside a sequence).</summary>
        internal float FullDuration
        {
            get { return m_loops < 0 ? m_duration : m_duration * m_loops; }
        }

        internal float FullPosition
        {
            get { return m_complete ? FullDuration : m_completedLoops * m_duration + m_position; }
        }

        /// <summary>Reads the start values (tweeners) or gets ready to play (sequences). Called before the first render.</summary>
        internal abstract void Startup();

        /// <summary>
        /// Renders the tween between two positions of one loop (already mirrored for backward Yoyo loops).
        /// includeFrom: the loop is rendered for the first time, so things placed exactly at "from" count as reached.
        /// fireCallbacks: false when completing/rewinding, which skips a sequence's inner callbacks.
        /// </summary>
        internal abstract void Render(float from, float to, bool includeFrom, bool fireCallbacks);

        /// <summary>Sets the state at a position of the current loop without any callback (rewinding).</summary>
        internal abstract void RenderAt(float position);

        /// <summary>Called when a new loop begins.</summary>
        internal virtual void OnLoopStart()
        {
        }

        internal virtual void OnKilled()
        {
        }

        /// <summary>Eased progress (0..1, may overshoot) at a position of the current loop.</summary>
        internal float EasedProgress(float position)
        {
            float t = m_duration > 0f ? position / m_duration : 1f;
            if (m_easeCurve != null)
            {
                Keyframe[] keys = m_easeCurve.keys;
                float curveLength = keys.Length > 0 ? keys[keys.Length - 1].time : 1f;
                return m_easeCurve.Evaluate(t * curveLength);
            }
            return EaseManager.Evaluate(m_ease, t);
        }

        /// <summary>Moves the play head forward by delta seconds, firing the callbacks passed on the way.</summary>
        internal void AdvanceBy(float delta, bool fireCallbacks)
        {
            if (!m_active || m_complete)
            {
                return;
            }
            if (!m_startupDone)
            {
                m_startupDone = true;
                if (!RunSafely(Startup))
                {
                    return;
                }
            }
            if (!m_started)
            {
                m_started = true;
                DOTween.Fire(m_onStart);
                if (!m_active)
                {
                    return;
                }
            }

            while (true)
            {
                float remaining = m_duration - m_position;
                bool loopEnds = delta >= remaining - Epsilon;
                float from = m_position;
                float to = loopEnds ? m_duration : m_position + delta;
                bool includeFrom = !m_loopEntered;
                m_loopEntered = true;
                m_position = to;
                RenderLoop(from, to, includeFrom, fireCallbacks);
                if (!m_active || !loopEnds)
                {
                    return;
                }

                delta = Math.Max(0f, delta - remaining);
                m_completedLoops++;
                if (m_loops >= 0 && m_completedLoops >= m_loops)
                {
                    m_complete = true;
                    DOTween.Fire(m_onComplete);
                    if (m_sequenceParent == null)
                    {
                        KillNow();
                    }
                    return;
                }

                m_position = 0f;
                m_loopEntered = false;
                OnLoopStart();
                // A zero-length loop plays once per update, so endless empty loops cannot hang the frame.
                if (m_duration <= 0f && m_sequenceParent == null)
                {
                    return;
                }
            }
        }

        /// <summary>Moves the play head forward to a point of the whole tween (used by a parent sequence).</summary>
        internal void AdvanceTo(float fullPosition, bool fireCallbacks)
        {
            float delta = fullPosition >= FullDuration - Epsilon ? float.PositiveInfinity : fullPosition - FullPosition;
            AdvanceBy(delta, fireCallbacks);
        }

        /// <summary>Puts the play head back to an earlier point of the whole tween, without callbacks.</summary>
        internal void RewindTo(float fullPosition)
        {
            if (!m_active || !m_startupDone || fullPosition >= FullPosition)
            {
                return;
            }
            int loop = m_duration > 0f ? (int)(fullPosition / m_duration) : 0;
            if (m_loops > 0 && loop >= m_loops)
            {
                loop = m_loops - 1;
            }
            m_complete = false;
            m_completedLoops = loop;
            m_position = Math.Max(0f, fullPosition - loop * m_duration);
            m_loopEntered = m_position > 0f;
            RenderAt(Mirror(m_position));
        }

        /// <summary>Jumps to the end of the last loop: renders the end state and fires OnComplete, not a sequence's inner callbacks.</summary>
        internal void CompleteNow()
        {
            if (!m_active || m_complete || m_loops < 0)
            {
                return;
            }
            int lastLoop = m_loops - 1;
            if (m_startupDone && m_completedLoops < lastLoop)
            {
                m_completedLoops = lastLoop;
                m_position = 0f;
                m_loopEntered = false;
                OnLoopStart();
            }
            else if (!m_startupDone)
            {
                m_completedLoops = lastLoop;
            }
            AdvanceBy(m_duration - m_position, false);
        }

        internal void KillNow()
        {
            if (!m_active)
            {
                return;
            }
            m_active = false;
            OnKilled();
        }

        /// <summary>DOTween's safe mode: true when the tween's target is a destroyed engine object.</summary>
        internal bool IsTargetDestroyed()
        {
            return m_target is UnityEngine.Object unityObject && unityObject == null;
        }

        /// <summary>Runs an action that reads or writes the target; if it throws, the tween is killed quietly.</summary>
        internal bool RunSafely(Action action)
        {
            if (IsTargetDestroyed())
            {
                KillNow();
                return false;
            }
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween safe mode: a tween's target or field is missing, the tween was killed (" + e.Message + ")");
                KillNow();
                return false;
            }
        }

        private void RenderLoop(float from, float to, bool includeFrom, bool fireCallbacks)
        {
            Render(Mirror(from), Mirror(to), includeFrom, fireCallbacks);
        }

        // Backward Yoyo loops play the loop from its end to its start.
        private float Mirror(float position)
        {
            bool backward = m_loopType == LoopType.Yoyo && m_completedLoops % 2 == 1;
            return backward ? m_duration - position : position;
        }
    }

    /// <summary>A tween of one value from its current state to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            m_ease = Ease.OutQuad;
        }
    }
}
