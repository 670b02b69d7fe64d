// Stands in for DOTween's plug-ins (DG.Tweening.Plugins, .Plugins.Options, .Plugins.Core.PathCore):
// the per-type work of a TweenerCore (read the start value, apply a progress) and the option
// structs and the Path type named in the TweenerCore types the shortcuts return.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Empty here; DOTween's FloatOptions carries a snapping flag that rounds the value, which this
    /// stub cannot do.
    /// </summary>
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
        /// <summary>None: tween every axis; otherwise only this axis moves (DOMoveX...).</summary>
        public AxisConstraint axisConstraint;
        /// <summary>Round the values to whole numbers.</summary>
        public bool snapping;
    }

    public struct ColorOptions
    {
        /// <summary>Only the alpha moves (DOFade, ToAlpha); the colour is read from the target each update.</summary>
        public bool alphaOnly;
    }

    public struct QuaternionOptions
    {
        public RotateMode rotateMode;
    }

    public struct PathOptions
    {
        public bool isClosedPath;
        /// <summary>Axes along which the target does not move.</summary>
        public AxisConstraint lockPositionAxis;
        /// <summary>
        /// Not read by this stub; DOTween uses it when a path tween orients its target, which this
        /// stub never does.
        /// </summary>
        public AxisConstraint lockRotationAxis;
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>
    /// A path through waypoints, starting from the target's position when the tween starts. Points
    /// along it are taken at constant speed (by length), through straight segments (Linear) or a
    /// Catmull-Rom spline that passes through every waypoint.
    /// </summary>
    public class Path
    {
        private readonly Vector3[] m_waypoints;
        private readonly PathType m_type;
        private readonly int m_resolution;
        private readonly List<Vector3> m_samples = new List<Vector3>();
        private readonly List<float> m_lengths = new List<float>();   // length from the start to each sample

        internal Path(PathType type, Vector3[] waypoints, int resolution)
        {
            m_type = type;
            m_waypoints = waypoints ?? new Vector3[0];
            m_resolution = Math.Max(1, resolution);
        }

        internal void Build(Vector3 start, bool closed)
        {
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(m_waypoints);
            if (closed)
            {
                points.Add(start);
            }

            m_samples.Clear();
            m_lengths.Clear();
            m_samples.Add(start);
            m_lengths.Add(0f);
            int steps = m_type == PathType.CatmullRom ? m_resolution : 1;
            for (int segment = 0; segment < points.Count - 1; segment++)
            {
                for (int step = 1; step <= steps; step++)
                {
                    Vector3 point = PointOnSegment(points, segment, (float)step / steps);
                    m_lengths.Add(m_lengths[m_lengths.Count - 1] + Vector3.Distance(m_samples[m_samples.Count - 1], point));
                    m_samples.Add(point);
                }
            }
        }

        /// <summary>The point at a fraction (0..1) of the path's length.</summary>
        internal Vector3 PointAt(float progress)
        {
            float total = m_lengths[m_lengths.Count - 1];
            if (m_samples.Count == 1 || total <= 0f)
            {
                return m_samples[m_samples.Count - 1];
            }
            float distance = Mathf.Clamp01(progress) * total;
            for (int i = 1; i < m_samples.Count; i++)
            {
                if (m_lengths[i] >= distance)
                {
                    float piece = m_lengths[i] - m_lengths[i - 1];
                    float u = piece > 0f ? (distance - m_lengths[i - 1]) / piece : 1f;
                    return Vector3.LerpUnclamped(m_samples[i - 1], m_samples[i], u);
                }
            }
            return m_samples[m_samples.Count - 1];
        }

        private Vector3 PointOnSegment(List<Vector3> points, int segment, float u)
        {
            Vector3 p1 = points[segment];
            Vector3 p2 = points[segment + 1];
            if (m_type == PathType.Linear)
            {
                return Vector3.LerpUnclamped(p1, p2, u);
            }
            Vector3 p0 = points[Math.Max(segment - 1, 0)];
            Vector3 p3 = points[Math.Min(segment + 2, points.Count - 1)];
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>The type-specific part of a TweenerCore.</summary>
    internal abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        /// <summary>The single-axis constraints, by Vector3 index (x, y, z).</summary>
        protected static readonly AxisConstraint[] s_axes = { AxisConstraint.X, AxisConstraint.Y, AxisConstraint.Z };

        /// <summary>Reads the start value from the target (and turns a relative end value into an absolute one).</summary>
        public abstract void Startup(TweenerCore<T1, T2, TPlugOptions> t);

        /// <summary>Writes the value at an eased progress (0 = start, 1 = end; eases may overshoot).</summary>
        public abstract void Apply(TweenerCore<T1, T2, TPlugOptions> t, float progress);

        protected static float Lerp(float a, float b, float progress)
        {
            return a + (b - a) * progress;
        }

        protected static Vector3 Round(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }

        /// <summary>Starts from the target's value; a relative end value is added to it (add: end + start).</summary>
        protected static void StartFromTarget(TweenerCore<T1, T1, TPlugOptions> t, Func<T1, T1, T1> add)
        {
            t.m_startValue = t.m_getter();
            if (t.m_isRelative)
            {
                t.m_endValue = add(t.m_endValue, t.m_startValue);
            }
        }
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        public static readonly FloatPlugin Instance = new FloatPlugin();

        public override void Startup(TweenerCore<float, float, FloatOptions> t)
        {
            StartFromTarget(t, (end, start) => end + start);
        }

        public override void Apply(TweenerCore<float, float, FloatOptions> t, float progress)
        {
            t.m_setter(Lerp(t.m_startValue, t.m_endValue, progress));
        }
    }

    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        public static readonly Vector2Plugin Instance = new Vector2Plugin();

        public override void Startup(TweenerCore<Vector2, Vector2, VectorOptions> t)
        {
            StartFromTarget(t, (end, start) => end + start);
        }

        public override void Apply(TweenerCore<Vector2, Vector2, VectorOptions> t, float progress)
        {
            // Ignores the VectorOptions (snapping, axis constraint); DOTween's Vector2 tweens
            // round when snapping is set and can move a single axis.
            t.m_setter(new Vector2(Lerp(t.m_startValue.x, t.m_endValue.x, progress), Lerp(t.m_startValue.y, t.m_endValue.y, progress)));
        }
    }

    /// <summary>Vector3 values: all axes, or only the axis of the options (DOMoveX/Y, DOLocalMoveX/Y).</summary>
    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        public static readonly Vector3Plugin Instance = new Vector3Plugin();

        public override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            StartFromTarget(t, (end, start) => end + start);
        }

        public override void Apply(TweenerCore<Vector3, Vector3, VectorOptions> t, float progress)
        {
            Vector3 start = t.m_startValue;
            Vector3 end = t.m_endValue;
            Vector3 value;
            int axis = Array.IndexOf(s_axes, t.m_options.axisConstraint);
            if (axis < 0)
            {
                value = Vector3.LerpUnclamped(start, end, progress);
            }
            else
            {
                // Only that axis moves; the others keep the target's current value.
                value = t.m_getter();
                value[axis] = Lerp(start[axis], end[axis], progress);
            }
            t.m_setter(t.m_options.snapping ? Round(value) : value);
        }
    }

    internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
    {
        public static readonly ColorPlugin Instance = new ColorPlugin();

        public override void Startup(TweenerCore<Color, Color, ColorOptions> t)
        {
            // m_isRelative is not read here, while DOTween's colour tweens add the start colour to
            // a relative end value.
            t.m_startValue = t.m_getter();
        }

        public override void Apply(TweenerCore<Color, Color, ColorOptions> t, float progress)
        {
            Color start = t.m_startValue;
            Color end = t.m_endValue;
            Color value = t.m_options.alphaOnly
                ? t.m_getter()
                : new Color(Lerp(start.r, end.r, progress), Lerp(start.g, end.g, progress), Lerp(start.b, end.b, progress));
            value.a = Lerp(start.a, end.a, progress);
            t.m_setter(value);
        }
    }

    /// <summary>Rotations: the end value is Euler angles, reached as the RotateMode says.</summary>
    internal sealed class QuaternionPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
    {
        public static readonly QuaternionPlugin Instance = new QuaternionPlugin();

        public override void Startup(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
        {
            // Also ignores m_isRelative; DOTween's relative rotations add the start angles to the
            // end value.
            t.m_startValue = t.m_getter().eulerAngles;
        }

        public override void Apply(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, float progress)
        {
            Vector3 start = t.m_startValue;
            Vector3 end = t.m_endValue;
            Quaternion value;
            switch (t.m_options.rotateMode)
            {
                case RotateMode.FastBeyond360:
                    value = Quaternion.Euler(Vector3.LerpUnclamped(start, end, progress));
                    break;
                case RotateMode.LocalAxisAdd:
                    value = Quaternion.Euler(start) * Quaternion.Euler(end * progress);
                    break;
                case RotateMode.WorldAxisAdd:
                    value = Quaternion.Euler(end * progress) * Quaternion.Euler(start);
                    break;
                default:
                    value = Quaternion.SlerpUnclamped(Quaternion.Euler(start), Quaternion.Euler(end), progress);
                    break;
            }
            t.m_setter(value);
        }
    }

    internal sealed class PathPlugin : TweenPlugin<Vector3, Path, PathOptions>
    {
        public static readonly PathPlugin Instance = new PathPlugin();

        public override void Startup(TweenerCore<Vector3, Path, PathOptions> t)
        {
            t.m_endValue.Build(t.m_getter(), t.m_options.isClosedPath);
            t.m_startValue = t.m_endValue;
        }

        public override void Apply(TweenerCore<Vector3, Path, PathOptions> t, float progress)
        {
            Vector3 value = t.m_endValue.PointAt(progress);
            AxisConstraint locked = t.m_options.lockPositionAxis;
            if (locked != AxisConstraint.None)
            {
                Vector3 current = t.m_getter();
                for (int axis = 0; axis < s_axes.Length; axis++)
                {
                    if ((locked & s_axes[axis]) != 0)
                    {
                        value[axis] = current[axis];
                    }
                }
            }
            t.m_setter(value);
        }
    }

    /// <summary>DOPunchScale: swings around the start value, vibrato times, fading out, and ends on the start value.</summary>
    internal sealed class PunchPlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        private readonly Vector3 m_punch;
        private readonly int m_vibrato;
        private readonly float m_elasticity;

        public PunchPlugin(Vector3 punch, int vibrato, float elasticity)
        {
            m_punch = punch;
            m_vibrato = Math.Max(1, vibrato);
            m_elasticity = Mathf.Clamp01(elasticity);
        }

        public override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.m_startValue = t.m_getter();
            t.m_endValue = t.m_startValue;
        }

        public override void Apply(TweenerCore<Vector3, Vector3, VectorOptions> t, float progress)
        {
            if (progress >= 1f)
            {
                t.m_setter(t.m_startValue);
                return;
            }
            // A fading sine; DOTween builds a punch as straight moves through a set of precomputed
            // points, so the values between start and end differ, though both finish on the start
            // value.
            float wave = (float)Math.Sin(2 * Math.PI * m_vibrato * progress);
            if (wave < 0f)
            {
                wave *= m_elasticity;
            }
            t.m_setter(t.m_startValue + m_punch * (wave * (1f - progress)));
        }
    }

    /// <summary>DOShakePosition: random offsets within the strength, weaker toward the end, back on the start value.</summary>
    internal sealed class ShakePlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        /// <summary>
        /// Seeded, so every run gives the same offsets; DOTween draws its shake directions from
        /// UnityEngine.Random and also applies a randomness angle, which this stub lacks.
        /// </summary>
        private static readonly System.Random s_random = new System.Random(1);
        private readonly Vector3 m_strength;
        private readonly int m_vibrato;
        private Vector3[] m_offsets;

        public ShakePlugin(Vector3 strength, int vibrato)
        {
            m_strength = strength;
            m_vibrato = Math.Max(1, vibrato);
        }

        public override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.m_startValue = t.m_getter();
            t.m_endValue = t.m_startValue;
            int shakes = Math.Max(2, (int)Math.Round(m_vibrato * t.m_duration));
            m_offsets = new Vector3[shakes + 1];
            for (int i = 1; i < shakes; i++)
            {
                float fade = 1f - (float)i / shakes;
                m_offsets[i] = new Vector3(RandomSigned() * m_strength.x, RandomSigned() * m_strength.y, RandomSigned() * m_strength.z) * fade;
            }
        }

        public override void Apply(TweenerCore<Vector3, Vector3, VectorOptions> t, float progress)
        {
            float point = Mathf.Clamp01(progress) * (m_offsets.Length - 1);
            int index = Math.Min((int)point, m_offsets.Length - 2);
            Vector3 offset = Vector3.LerpUnclamped(m_offsets[index], m_offsets[index + 1], point - index);
            t.m_setter(t.m_startValue + offset);
        }

        private static float RandomSigned()
        {
            return (float)(s_random.NextDouble() * 2 - 1);
        }
    }

    /// <summary>DOJump: moves to the end value while hopping numJumps times, jumpPower high (on the Y axis).</summary>
    internal sealed class JumpPlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        private readonly float m_jumpPower;
        private readonly int m_numJumps;

        public JumpPlugin(float jumpPower, int numJumps)
        {
            m_jumpPower = jumpPower;
            m_numJumps = Math.Max(1, numJumps);
        }

        public override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.m_startValue = t.m_getter();
        }

        public override void Apply(TweenerCore<Vector3, Vector3, VectorOptions> t, float progress)
        {
            Vector3 value = Vector3.LerpUnclamped(t.m_startValue, t.m_endValue, progress);
            float hops = progress * m_numJumps;
            float hop = progress >= 1f ? 0f : hops - (float)Math.Floor(hops);
            // One parabola per hop; DOTween's DOJump returns a Sequence whose Y rises and falls
            // through OutQuad and InQuad tweens, so the heights between the ends differ.
            value.y += m_jumpPower * 4f * hop * (1f - hop);
            t.m_setter(t.m_options.snapping ? Round(value) : value);
        }
    }
}
