// Stands in for UnityEngine.Gradient: colour and alpha keys blended by time.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Keys can be set only through these serialized fields, because this stub has none of the
        /// colorKeys, alphaKeys or SetKeys members that Unity's Gradient has.
        /// </summary>
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode;

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        public Color Evaluate(float time)
        {
            Color lColor = Blend(m_ColorKeys, time, k => k.time, k => (Vector4)k.color);
            lColor.a = Blend(m_AlphaKeys, time, k => k.time, k => new Vector4(k.alpha, 0f, 0f, 0f)).x;
            return lColor;
        }

        Vector4 Blend<T>(T[] pKeys, float pTime, Func<T, float> pKeyTime, Func<T, Vector4> pValue)
        {
            if (pKeys.Length == 0)
                return Vector4.one;
            if (pTime <= pKeyTime(pKeys[0]))
                return pValue(pKeys[0]);
            for (int i = 1; i < pKeys.Length; i++)
            {
                float lEnd = pKeyTime(pKeys[i]);
                if (pTime > lEnd)
                    continue;
                if (m_Mode == GradientMode.Fixed)
                    return pValue(pKeys[i]);
                float lStart = pKeyTime(pKeys[i - 1]);
                float lT = lEnd > lStart ? (pTime - lStart) / (lEnd - lStart) : 1f;
                return Vector4.Lerp(pValue(pKeys[i - 1]), pValue(pKeys[i]), lT);
            }
            return pValue(pKeys[pKeys.Length - 1]);
        }
    }
}
