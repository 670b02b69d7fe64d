// Stands in for the Unity engine: UnityEngine.Animator, Animation, AnimationState and AnimatorStateInfo.
// There is no state machine headless: an Animator records the parameters, triggers and states it was told
// (readable back through GetBool/GetInteger/GetFloat and GetCurrentAnimatorStateInfo).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Play only records the state name. No transitions run, and the layer and normalizedTime given
    /// to Play are ignored. The state info reports normalizedTime 1 and length 0 for any state,
    /// where Unity reports the state's actual progress and length.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private string m_state = string.Empty;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Triggers read back through GetBool, as in Unity; nothing consumes them here.
        public void SetTrigger(string name) { m_bools[name] = true; }
        public void ResetTrigger(string name) { m_bools[name] = false; }
        public void SetBool(string name, bool value) { m_bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return m_bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value) { m_ints[name] = value; }

        public int GetInteger(string name)
        {
            int value;
            return m_ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value) { m_floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName ?? string.Empty;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_state);
        }

        /// <summary>
        /// Unity gives each name one fixed hash. string.GetHashCode gives other values, and on .NET
        /// Core it also changes from run to run, so hashes stored from Unity will not match these.
        /// </summary>
        public static int StringToHash(string name)
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        internal AnimatorStateInfo(string name)
        {
            m_name = name;
        }

        public bool IsName(string name) { return name == m_name; }
        public int shortNameHash { get { return Animator.StringToHash(m_name); } }
        public float normalizedTime { get { return 1f; } }
        public float length { get { return 0f; } }
    }

    // The legacy animation component: plays named clips; states keep their speed.
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    m_states[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public bool Play(string animation)
        {
            this[animation].enabled = true;
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
            foreach (AnimationState state in m_states.Values)
            {
                state.enabled = false;
            }
        }
    }

    public class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public bool enabled { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public AnimationClip clip { get; set; }
    }
}
