// Stands in for the Unity engine: UnityEngine.ParticleSystem, as a data holder with play state
// (Unity 5's flat properties: startSize, startSpeed, gravityModifier, duration, enableEmission). No particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_playing;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get { return m_playing; } }
        public bool isStopped { get { return !m_playing; } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            m_playing = true;
            if (withChildren)
            {
                ForChildren(p => p.m_playing = true);
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            m_playing = false;
            if (withChildren)
            {
                ForChildren(p => p.m_playing = false);
            }
        }

        /// <summary>
        /// Empty in this stub, which holds no particles, whereas Unity removes the system's live
        /// particles.
        /// </summary>
        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this)
                {
                    action(p);
                }
            }
        }
    }
}
