// Stands in for UnityEngine.Bounds: an axis-aligned box.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public void Expand(float amount) { m_Extents += new Vector3(amount, amount, amount) * 0.5f; }
        public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

        public bool Contains(Vector3 point)
        {
            Vector3 lMin = min, lMax = max;
            return point.x >= lMin.x && point.x <= lMax.x && point.y >= lMin.y && point.y <= lMax.y && point.z >= lMin.z && point.z <= lMax.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 lMin = min, lMax = max, lOtherMin = bounds.min, lOtherMax = bounds.max;
            return lMin.x <= lOtherMax.x && lMax.x >= lOtherMin.x && lMin.y <= lOtherMax.y && lMax.y >= lOtherMin.y && lMin.z <= lOtherMax.z && lMax.z >= lOtherMin.z;
        }

        public bool IntersectRay(Ray ray)
        {
            float lDistance;
            return IntersectRay(ray, out lDistance);
        }

        // Slab test: the distance along the ray to the box (0 when the origin is inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 lMin = min, lMax = max, lOrigin = ray.origin, lDirection = ray.direction;
            float lNear = float.NegativeInfinity, lFar = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(lDirection[i]) < 1E-12f)
                {
                    if (lOrigin[i] < lMin[i] || lOrigin[i] > lMax[i])
                        return false;
                    continue;
                }
                float lT1 = (lMin[i] - lOrigin[i]) / lDirection[i], lT2 = (lMax[i] - lOrigin[i]) / lDirection[i];
                if (lT1 > lT2)
                {
                    float lSwap = lT1;
                    lT1 = lT2;
                    lT2 = lSwap;
                }
                lNear = Mathf.Max(lNear, lT1);
                lFar = Mathf.Min(lFar, lT2);
                if (lNear > lFar || lFar < 0f)
                    return false;
            }
            distance = Mathf.Max(0f, lNear);
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.m_Center == rhs.m_Center && lhs.m_Extents == rhs.m_Extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public bool Equals(Bounds other) { return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents); }
        public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }

        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }
}
