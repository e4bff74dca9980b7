// Stands in for UnityEngine.AnimationCurve, Keyframe and WrapMode: Hermite evaluation of keys with tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            tangentMode = 0;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
        public int tangentMode { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        // Unity's stored wrap values: 0 ping-pong, 1 loop, 2 clamp.
        [SerializeField] internal Keyframe[] m_Curve;
        [SerializeField] internal int m_PreInfinity = 2;
        [SerializeField] internal int m_PostInfinity = 2;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = new Keyframe[0];
            this.keys = keys;
        }

        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set
            {
                List<Keyframe> lKeys = new List<Keyframe>(value ?? new Keyframe[0]);
                lKeys.Sort((a, b) => a.time.CompareTo(b.time));
                m_Curve = lKeys.ToArray();
            }
        }

        public int length { get { return m_Curve.Length; } }

        public Keyframe this[int index] { get { return m_Curve[index]; } }

        public WrapMode preWrapMode
        {
            get { return ToWrapMode(m_PreInfinity); }
            set { m_PreInfinity = FromWrapMode(value); }
        }

        public WrapMode postWrapMode
        {
            get { return ToWrapMode(m_PostInfinity); }
            set { m_PostInfinity = FromWrapMode(value); }
        }

        static WrapMode ToWrapMode(int pStored) { return pStored == 0 ? WrapMode.PingPong : pStored == 1 ? WrapMode.Loop : WrapMode.ClampForever; }
        static int FromWrapMode(WrapMode pMode) { return pMode == WrapMode.PingPong ? 0 : pMode == WrapMode.Loop ? 1 : 2; }

        public float Evaluate(float time)
        {
            int lCount = m_Curve.Length;
            if (lCount == 0)
                return 0f;
            Keyframe lFirst = m_Curve[0], lLast = m_Curve[lCount - 1];
            if (lCount == 1)
                return lFirst.value;
            float lLength = lLast.time - lFirst.time;
            if (time < lFirst.time)
            {
                if (m_PreInfinity == 2 || lLength <= 0f)
                    return lFirst.value;
                time = Wrap(time, lFirst.time, lLength, m_PreInfinity);
            }
            else if (time > lLast.time)
            {
                if (m_PostInfinity == 2 || lLength <= 0f)
                    return lLast.value;
                time = Wrap(time, lFirst.time, lLength, m_PostInfinity);
            }
            int i = 0;
            while (i < lCount - 2 && time > m_Curve[i + 1].time)
                i++;
            return Hermite(m_Curve[i], m_Curve[i + 1], time);
        }

        static float Wrap(float pTime, float pStart, float pLength, int pMode)
        {
            return pStart + (pMode == 1 ? Mathf.Repeat(pTime - pStart, pLength) : Mathf.PingPong(pTime - pStart, pLength));
        }

        static float Hermite(Keyframe k0, Keyframe k1, float pTime)
        {
            float lDt = k1.time - k0.time;
            if (lDt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return pTime >= k1.time ? k1.value : k0.value;
            float s = (pTime - k0.time) / lDt;
            float s2 = s * s, s3 = s2 * s;
            float lM0 = k0.outTangent * lDt, lM1 = k1.inTangent * lDt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * lM0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * lM1;
        }

        /// <summary>
        /// Tangents stay 0 here, while Unity computes smooth tangents for a key added by time and
        /// value.
        /// </summary>
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        // The new key's index, or -1 when a key already has that time.
        public int AddKey(Keyframe key)
        {
            foreach (Keyframe lKey in m_Curve)
                if (lKey.time == key.time)
                    return -1;
            List<Keyframe> lKeys = new List<Keyframe>(m_Curve);
            lKeys.Add(key);
            keys = lKeys.ToArray();
            return Array.FindIndex(m_Curve, k => k.time == key.time);
        }

        // Both tangents of the key get the weighted mean of the slopes to its neighbours.
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Curve.Length || m_Curve.Length < 2)
                return;
            Keyframe lKey = m_Curve[index];
            float lSlope;
            if (index == 0)
                lSlope = Slope(lKey, m_Curve[1]);
            else if (index == m_Curve.Length - 1)
                lSlope = Slope(m_Curve[index - 1], lKey);
            else
                lSlope = (1f + weight) * 0.5f * Slope(m_Curve[index - 1], lKey) + (1f - weight) * 0.5f * Slope(lKey, m_Curve[index + 1]);
            lKey.inTangent = lSlope;
            lKey.outTangent = lSlope;
            m_Curve[index] = lKey;
        }

        static float Slope(Keyframe a, Keyframe b)
        {
            float lDt = b.time - a.time;
            return lDt == 0f ? 0f : (b.value - a.value) / lDt;
        }

        /// <summary>
        /// With equal times this stub keeps two keys at one time, so Evaluate gives valueEnd from
        /// timeStart on (Hermite takes k1 when the span is 0) and valueStart before it; Unity
        /// returns a one-key curve that gives valueStart everywhere.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float lSlope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, lSlope), new Keyframe(timeEnd, valueEnd, lSlope, 0f));
        }

        /// <summary>
        /// Equal times give the same two-key result as Linear here, where Unity returns a single
        /// key.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
