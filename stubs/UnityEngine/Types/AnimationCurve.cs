// Stands in for the Unity engine: UnityEngine.AnimationCurve and Keyframe (Hermite curve through keys,
// clamped before the first key and after the last).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys are evaluated by Hermite interpolation as in Unity, but the stub has no wrap modes, key
    /// weights or tangent modes: times outside the keys always clamp to the end values, and a curve
    /// with no keys answers 0.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_keys.ToArray(); }
            set
            {
                m_keys.Clear();
                if (value != null)
                {
                    m_keys.AddRange(value);
                }
                m_keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_keys.Count; } }

        public Keyframe this[int index] { get { return m_keys[index]; } }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_keys.Count && m_keys[index].time < key.time)
            {
                index++;
            }
            if (index < m_keys.Count && m_keys[index].time == key.time)
            {
                return -1;
            }
            m_keys.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            int count = m_keys.Count;
            if (count == 0) { return 0f; }
            if (count == 1 || time <= m_keys[0].time) { return m_keys[0].value; }
            if (time >= m_keys[count - 1].time) { return m_keys[count - 1].value; }
            int i = 1;
            while (m_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) { return k1.value; }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) { return k0.value; }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }
    }
}
