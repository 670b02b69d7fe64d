// Stands in for the Unity engine: UnityEngine.AudioSource and AudioListener. No sound is made: a source
// "plays" its clip for the clip's length (forever when looping), timed by Time.realtimeSinceStartup.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private float m_startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || Elapsed < clip.length); }
        }

        // Seconds into the clip (0 before a delayed start).
        public float time
        {
            get
            {
                if (!isPlaying)
                {
                    return 0f;
                }
                float elapsed = System.Math.Max(0f, Elapsed);
                return clip.length > 0f ? elapsed % clip.length : 0f;
            }
        }

        private float Elapsed
        {
            get { return Time.realtimeSinceStartup - m_startTime; }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            m_playing = true;
            m_startTime = Time.realtimeSinceStartup + delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Pause()
        {
            m_playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
