// Stands in for UnityEngine.Ray, Plane and RaycastHit.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }

        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance; }
        public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

        // enter is the distance along the ray to the plane (negative behind it, 0 when parallel).
        public bool Raycast(Ray ray, out float enter)
        {
            float lDot = Vector3.Dot(ray.direction, m_Normal);
            float lDistance = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(lDot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = lDistance / lDot;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// This stub always gives the collider's Transform. Unity gives the Transform of the hit's
        /// attached Rigidbody when there is one, and falls back to the collider's.
        /// </summary>
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }
}
