// Stands in for DOTween (DG.Tweening): Sequence, a timeline of nested tweens, intervals and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline: tweens and callbacks placed at times (Append/Join/Insert, AppendInterval,
    /// AppendCallback/InsertCallback, PrependInterval). Nested tweens leave DOTween's own list and are
    /// played by the sequence; they take their start values when the play head first reaches them.
    /// Callbacks fire once each time the play head passes them, in time order (a tween ending at the
    /// same time as a callback is completed first); those at time 0 fire on the first update.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Start;
            public Tween Tween;                 // a nested tween, or
            public TweenCallback Callback;      // a callback
        }

        private readonly List<Item> m_items = new List<Item>();
        private bool m_sorted = true;
        private float m_lastTweenStart;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        internal void AddTween(float start, Tween tween)
        {
            if (tween == null || tween.m_sequenceParent != null)
            {
                return;
            }
            tween.m_sequenceParent = this;
            if (tween.m_loops < 0)
            {
                tween.m_loops = 1;
            }
            AddItem(new Item { Start = start, Tween = tween });
            m_lastTweenStart = start;
            m_duration = Math.Max(m_duration, start + tween.FullDuration);
        }

        internal void AddCallback(float start, TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            AddItem(new Item { Start = start, Callback = callback });
            m_duration = Math.Max(m_duration, start);
        }

        internal float LastTweenStart
        {
            get { return m_lastTweenStart; }
        }

        internal void AddInterval(float interval)
        {
            m_duration += interval;
        }

        internal void PrependInterval(float interval)
        {
            foreach (Item item in m_items)
            {
                item.Start += interval;
            }
            m_lastTweenStart += interval;
            m_duration += interval;
        }

        internal override void Startup()
        {
        }

        internal override void Render(float from, float to, bool includeFrom, bool fireCallbacks)
        {
            from = EasedPosition(from);
            to = EasedPosition(to);
            if (to < from)
            {
                RewindItems(to);
                return;
            }

            SortItems();
            for (int i = 0; i < m_items.Count; i++)
            {
                if (!m_active)
                {
                    return;
                }
                Item item = m_items[i];
                if (item.Start > to)
                {
                    continue;
                }
                if (item.Callback != null)
                {
                    bool reached = item.Start > from || (includeFrom && item.Start >= from);
                    if (reached && fireCallbacks)
                    {
                        DOTween.Fire(item.Callback);
                    }
                    continue;
                }
                Tween tween = item.Tween;
                if (tween.m_active && !tween.m_complete)
                {
                    tween.AdvanceTo(Math.Min(to - item.Start, tween.FullDuration), fireCallbacks);
                }
            }
        }

        internal override void RenderAt(float position)
        {
            RewindItems(EasedPosition(position));
        }

        /// <summary>A new Restart loop: every nested tween goes back to its start state.</summary>
        internal override void OnLoopStart()
        {
            if (m_loopType == LoopType.Restart)
            {
                RewindItems(0f);
            }
        }

        internal override void OnKilled()
        {
            foreach (Item item in m_items)
            {
                if (item.Tween != null)
                {
                    item.Tween.KillNow();
                }
            }
        }

        // Puts the nested tweens that are past the given sequence time back to it, last first.
        private void RewindItems(float position)
        {
            SortItems();
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                Tween tween = m_items[i].Tween;
                if (tween != null)
                {
                    tween.RewindTo(Math.Max(0f, Math.Min(position - m_items[i].Start, tween.FullDuration)));
                }
            }
        }

        // The sequence's own ease bends its time line (Linear leaves it as it is).
        private float EasedPosition(float position)
        {
            if (m_ease == Ease.Linear && m_easeCurve == null)
            {
                return position;
            }
            return Math.Max(0f, Math.Min(m_duration, EasedProgress(position) * m_duration));
        }

        private void AddItem(Item item)
        {
            if (m_items.Count > 0 && item.Start < m_items[m_items.Count - 1].Start)
            {
                m_sorted = false;
            }
            m_items.Add(item);
        }

        // Stable sort by start time: items placed at the same time keep the order they were added in.
        private void SortItems()
        {
            if (m_sorted)
            {
                return;
            }
            List<Item> sorted = new List<Item>(m_items);
            m_items.Clear();
            m_items.AddRange(sorted.OrderBy(item => item.Start));
            m_sorted = true;
        }
    }
}
