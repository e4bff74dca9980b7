// Stands in for UnityEngine.ParticleSystem: no particles are drawn; play state, emitted counts and settings are kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem m_System;
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
        }

        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal bool m_Loop = true;
        [SerializeField] internal float m_SimulationSpeed = 1f;
        bool m_Playing;
        bool m_Paused;
        double m_StartTime;

        public MainModule main { get { return new MainModule { m_System = this }; } }

        public int particleCount { get; private set; }

        [SerializeField] float m_StartSpeed = 5f;

        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }

        // Plays for its duration (for ever when looping), in scaled game time.
        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && (m_Loop || (Time.s_Time - m_StartTime) * m_SimulationSpeed < m_Duration); }
        }

        public bool isPaused { get { return m_Playing && m_Paused; } }

        public void Play(bool withChildren = true)
        {
            if (!m_Playing || !isPlaying)
                m_StartTime = Time.s_Time;
            m_Playing = true;
            m_Paused = false;
            if (withChildren)
                ForChildren(p => p.Play(false));
        }

        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            m_Paused = false;
            if (withChildren)
                ForChildren(p => p.Stop(false));
        }

        public void Pause(bool withChildren = true)
        {
            if (m_Playing)
                m_Paused = true;
            if (withChildren)
                ForChildren(p => p.Pause(false));
        }

        public void Clear(bool withChildren = true)
        {
            particleCount = 0;
            if (withChildren)
                ForChildren(p => p.Clear(false));
        }

        /// <summary>
        /// Only Emit adds to particleCount and only Clear resets it: Play emits nothing and
        /// particles never expire here, whereas Unity emits by the emission settings and drops
        /// particles when their lifetime ends.
        /// </summary>
        public void Emit(int count) { particleCount += count; }

        void ForChildren(System.Action<ParticleSystem> pAction)
        {
            foreach (ParticleSystem lChild in GetComponentsInChildren<ParticleSystem>(true))
                if (lChild != this)
                    pAction(lChild);
        }
    }
}
