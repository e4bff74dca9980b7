// Stands in for UnityEngine.AudioClip and AudioSource: nothing is heard; a source plays for its clip's length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] internal float m_Length;

        internal AudioClip() { }

        public float length { get { return m_Length; } }
        /// <summary>
        /// Fixed at 44100 Hz and, below, at one channel, whatever Create was given, whereas Unity
        /// reports the clip's own frequency and channel count.
        /// </summary>
        public int frequency { get { return 44100; } }
        public int samples { get { return (int)(m_Length * frequency); } }
        public int channels { get { return 1; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        bool m_Playing;
        bool m_Paused;
        double m_StartTime;
        float m_PausedAt;
        double m_OneShotEnd;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        float Duration { get { return m_Clip == null ? 0f : m_Clip.length / Mathf.Max(Mathf.Abs(m_Pitch), 0.0001f); } }

        // Seconds into the clip (audio runs on unscaled time).
        public float time
        {
            get
            {
                if (!m_Playing)
                    return 0f;
                float lElapsed = Mathf.Max(0f, m_Paused ? m_PausedAt : (float)(Time.s_UnscaledTime - m_StartTime));
                float lLength = m_Clip == null ? 0f : m_Clip.length;
                float lTime = lElapsed * Mathf.Abs(m_Pitch);
                return m_Loop && lLength > 0f ? Mathf.Repeat(lTime, lLength) : Mathf.Min(lTime, lLength);
            }
            set
            {
                m_StartTime = Time.s_UnscaledTime - value / Mathf.Max(Mathf.Abs(m_Pitch), 0.0001f);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (Time.s_UnscaledTime < m_OneShotEnd)
                    return true;
                if (!m_Playing || m_Paused)
                    return false;
                return m_Loop ? m_Clip != null : Time.s_UnscaledTime - m_StartTime < Duration;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.s_UnscaledTime;
        }

        // Counts as playing from now; the clip starts after pDelay seconds.
        public void PlayDelayed(float delay)
        {
            Play();
            m_StartTime += delay;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = 0;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused)
                return;
            m_PausedAt = (float)(Time.s_UnscaledTime - m_StartTime);
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_StartTime = Time.s_UnscaledTime - m_PausedAt;
            m_Paused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
                m_OneShotEnd = System.Math.Max(m_OneShotEnd, Time.s_UnscaledTime + clip.length);
        }
    }
}
