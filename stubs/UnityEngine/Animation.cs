// Stands in for Unity's legacy Animation, AnimationState, AnimationClip and Animator: clips play for their length as game time passes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField] internal float m_Length;

        public AnimationClip() { }

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState
    {
        readonly Animation m_Owner;
        float m_Time;
        double m_Since;
        float m_Speed = 1f;

        internal AnimationState(Animation pOwner, AnimationClip pClip, string pName)
        {
            m_Owner = pOwner;
            clip = pClip;
            name = pName;
            wrapMode = pClip.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public float speed
        {
            get { return m_Speed; }
            set { Rebase(); m_Speed = value; }
        }

        // Advances while enabled, by scaled game time times speed.
        public float time
        {
            get { return enabled ? m_Time + (float)(Time.s_Time - m_Since) * m_Speed : m_Time; }
            set { m_Time = value; m_Since = Time.s_Time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        void Rebase() { time = time; }

        internal void Start(bool pRewind)
        {
            Rebase();
            if (pRewind)
                time = 0f;
            enabled = true;
            weight = 1f;
            m_Since = Time.s_Time;
        }

        internal void Halt()
        {
            Rebase();
            enabled = false;
        }

        internal bool Playing
        {
            get
            {
                if (!enabled)
                    return false;
                WrapMode lMode = wrapMode == WrapMode.Default ? m_Owner.wrapMode : wrapMode;
                if (lMode == WrapMode.Loop || lMode == WrapMode.PingPong || lMode == WrapMode.ClampForever)
                    return true;
                float lTime = time;
                return m_Speed >= 0f ? lTime < length : lTime > 0f;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
        [SerializeField] WrapMode m_WrapMode;
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        List<AnimationState> States
        {
            get
            {
                foreach (AnimationClip lClip in m_Animations)
                    if (lClip != null && !m_States.Exists(s => s.name == lClip.name))
                        m_States.Add(new AnimationState(this, lClip, lClip.name));
                if (m_Animation != null && !m_States.Exists(s => s.clip == m_Animation))
                    m_States.Add(new AnimationState(this, m_Animation, m_Animation.name));
                return m_States;
            }
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public AnimationClip GetClip(string name)
        {
            AnimationState lState = this[name];
            return lState == null ? null : lState.clip;
        }

        public bool isPlaying { get { return States.Exists(s => s.Playing); } }

        public bool IsPlaying(string name)
        {
            AnimationState lState = this[name];
            return lState != null && lState.Playing;
        }

        public bool Play() { return m_Animation != null && Play(m_Animation.name); }

        // Stops the other clips and plays this one from its start (or goes on if it is playing).
        public bool Play(string animation)
        {
            AnimationState lState = this[animation];
            if (lState == null)
                return false;
            foreach (AnimationState lOther in States)
                if (lOther != lState)
                    lOther.Halt();
            lState.Start(!lState.Playing);
            return true;
        }

        /// <summary>
        /// fadeLength is ignored and the switch is instant, while Unity blends the weights over
        /// fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState lState in States)
            {
                lState.Halt();
                lState.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState lState = this[name];
            if (lState == null)
                return;
            lState.Halt();
            lState.time = 0f;
        }

        public void Rewind()
        {
            foreach (AnimationState lState in States)
                lState.time = 0f;
        }

        /// <summary>
        /// Empty here; Unity's Sample applies the enabled states' current poses to the object at
        /// once.
        /// </summary>
        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        T Get<T>(string pName)
        {
            object lValue;
            return m_Parameters.TryGetValue(pName, out lValue) && lValue is T ? (T)lValue : default(T);
        }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }

        string m_State;

        /// <summary>
        /// Only stores the name: layer and normalizedTime are ignored and no state runs, unlike
        /// Unity's Animator, which moves to that state; Unity's default normalizedTime is also
        /// negative infinity, not 0.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_State = stateName; }
    }
}
