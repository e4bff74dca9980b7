// Stands in for UnityEngine.Quaternion (Euler angles in Unity's Z, X, Y order).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float lX = rotation.x * 2f, lY = rotation.y * 2f, lZ = rotation.z * 2f;
            float lXX = rotation.x * lX, lYY = rotation.y * lY, lZZ = rotation.z * lZ;
            float lXY = rotation.x * lY, lXZ = rotation.x * lZ, lYZ = rotation.y * lZ;
            float lWX = rotation.w * lX, lWY = rotation.w * lY, lWZ = rotation.w * lZ;
            return new Vector3(
                (1f - (lYY + lZZ)) * point.x + (lXY - lWZ) * point.y + (lXZ + lWY) * point.z,
                (lXY + lWZ) * point.x + (1f - (lXX + lZZ)) * point.y + (lYZ - lWX) * point.z,
                (lXZ - lWY) * point.x + (lYZ + lWX) * point.y + (1f - (lXX + lYY)) * point.z);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Normalize(Quaternion q)
        {
            float lLength = Mathf.Sqrt(Dot(q, q));
            return lLength < Mathf.Epsilon ? identity : new Quaternion(q.x / lLength, q.y / lLength, q.z / lLength, q.w / lLength);
        }

        public Quaternion normalized { get { return Normalize(this); } }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float lSqr = Dot(rotation, rotation);
            if (lSqr < Mathf.Epsilon)
                return identity;
            return new Quaternion(-rotation.x / lSqr, -rotation.y / lSqr, -rotation.z / lSqr, rotation.w / lSqr);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 lAxis = axis.normalized;
            float lHalf = angle * Mathf.Deg2Rad * 0.5f;
            float lSin = Mathf.Sin(lHalf);
            return new Quaternion(lAxis.x * lSin, lAxis.y * lSin, lAxis.z * lSin, Mathf.Cos(lHalf));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                float lM12 = 2f * (q.y * q.z - q.w * q.x);
                float lSinX = Mathf.Clamp(-lM12, -1f, 1f);
                float lX = Mathf.Asin(lSinX);
                float lY, lZ;
                if (Mathf.Abs(lSinX) < 0.99999f)
                {
                    float lM02 = 2f * (q.x * q.z + q.w * q.y);
                    float lM22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                    float lM10 = 2f * (q.x * q.y + q.w * q.z);
                    float lM11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                    lY = Mathf.Atan2(lM02, lM22);
                    lZ = Mathf.Atan2(lM10, lM11);
                }
                else
                {
                    float lM20 = 2f * (q.x * q.z - q.w * q.y);
                    float lM00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                    lY = Mathf.Atan2(-lM20, lM00);
                    lZ = 0f;
                }
                return new Vector3(Wrap(lX * Mathf.Rad2Deg), Wrap(lY * Mathf.Rad2Deg), Wrap(lZ * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float Wrap(float pAngle)
        {
            pAngle %= 360f;
            return pAngle < 0f ? pAngle + 360f : pAngle;
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 lForward = forward.normalized;
            // A zero forward vector gives identity here with no message, whereas Unity also logs
            // that the look rotation viewing vector is zero.
            if (lForward.sqrMagnitude < Mathf.Epsilon)
                return identity;
            Vector3 lRight = Vector3.Cross(upwards, lForward);
            if (lRight.sqrMagnitude < 1E-10f)
                return FromToRotation(Vector3.forward, lForward);
            lRight.Normalize();
            Vector3 lUp = Vector3.Cross(lForward, lRight);
            return FromMatrix(lRight, lUp, lForward);
        }

        // The rotation whose matrix has the given columns.
        static Quaternion FromMatrix(Vector3 pRight, Vector3 pUp, Vector3 pForward)
        {
            float m00 = pRight.x, m01 = pUp.x, m02 = pForward.x;
            float m10 = pRight.y, m11 = pUp.y, m12 = pForward.y;
            float m20 = pRight.z, m21 = pUp.z, m22 = pForward.z;
            float lTrace = m00 + m11 + m22;
            Quaternion q;
            if (lTrace > 0f)
            {
                float s = Mathf.Sqrt(lTrace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 lFrom = fromDirection.normalized, lTo = toDirection.normalized;
            float lDot = Vector3.Dot(lFrom, lTo);
            if (lDot > 0.999999f)
                return identity;
            if (lDot < -0.999999f)
            {
                Vector3 lAxis = Vector3.Cross(Vector3.right, lFrom);
                if (lAxis.sqrMagnitude < 1E-06f)
                    lAxis = Vector3.Cross(Vector3.up, lFrom);
                return AngleAxis(180f, lAxis);
            }
            Vector3 lCross = Vector3.Cross(lFrom, lTo);
            return Normalize(new Quaternion(lCross.x, lCross.y, lCross.z, 1f + lDot));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        /// <summary>
        /// Fields are compared with float ==, so a quaternion holding NaN is not Equal to itself
        /// here; Unity's Equals compares each field with float.Equals, which counts NaN as equal to
        /// NaN.
        /// </summary>
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString()
        {
            CultureInfo lCulture = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F1", lCulture) + ", " + y.ToString("F1", lCulture) + ", " + z.ToString("F1", lCulture) + ", " + w.ToString("F1", lCulture) + ")";
        }
    }
}
