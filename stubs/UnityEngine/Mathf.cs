// Stands in for UnityEngine.Mathf: float maths helpers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This is a static class here, but Unity's Mathf is a struct, so code that declares a Mathf
    /// variable or field compiles only against Unity.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Min(params float[] values)
        {
            if (values.Length == 0) return 0f;
            float lResult = values[0];
            foreach (float lValue in values) lResult = Min(lResult, lValue);
            return lResult;
        }

        public static int Min(params int[] values)
        {
            if (values.Length == 0) return 0;
            int lResult = values[0];
            foreach (int lValue in values) lResult = Min(lResult, lValue);
            return lResult;
        }

        public static float Max(params float[] values)
        {
            if (values.Length == 0) return 0f;
            float lResult = values[0];
            foreach (float lValue in values) lResult = Max(lResult, lValue);
            return lResult;
        }

        public static int Max(params int[] values)
        {
            if (values.Length == 0) return 0;
            int lResult = values[0];
            foreach (int lValue in values) lResult = Max(lResult, lValue);
            return lResult;
        }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        /// <summary>
        /// Unity also has Ceil, LerpAngle, DeltaAngle, SmoothStep and PerlinNoise. None of them is
        /// defined in this stub.
        /// </summary>
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float InverseLerp(float a, float b, float value)
        {
            return a != b ? Clamp01((value - a) / (b - a)) : 0f;
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Abs(target - current) <= maxDelta) return target;
            return current + Sign(target - current) * maxDelta;
        }

        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - Floor(t / length) * length, 0f, length);
        }

        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Abs(t - length);
        }

        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed = Infinity, float deltaTime = -1f)
        {
            // Any negative deltaTime is replaced with Time.deltaTime here, not only the default.
            // Unity's overload that takes deltaTime uses the value it is given.
            if (deltaTime < 0f) deltaTime = Time.deltaTime;
            smoothTime = Max(0.0001f, smoothTime);
            float lOmega = 2f / smoothTime;
            float lX = lOmega * deltaTime;
            float lExp = 1f / (1f + lX + 0.48f * lX * lX + 0.235f * lX * lX * lX);
            float lChange = current - target;
            float lOriginalTarget = target;
            float lMaxChange = maxSpeed * smoothTime;
            lChange = Clamp(lChange, -lMaxChange, lMaxChange);
            target = current - lChange;
            float lTemp = (currentVelocity + lOmega * lChange) * deltaTime;
            currentVelocity = (currentVelocity - lOmega * lTemp) * lExp;
            float lResult = target + (lChange + lTemp) * lExp;
            if (lOriginalTarget - current > 0f == lResult > lOriginalTarget)
            {
                lResult = lOriginalTarget;
                currentVelocity = (lResult - lOriginalTarget) / deltaTime;
            }
            return lResult;
        }
    }
}
