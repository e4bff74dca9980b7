// Stands in for Unity's colliders, Rigidbody, LayerMask and Physics: rays and triggers are tested against collider bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(true); } }

        public virtual Bounds bounds { get { return Physics.WorldBounds(transform, Vector3.zero, Vector3.zero); } }

        internal bool Active { get { return m_Enabled && !m_Destroyed && gameObject.IsLive; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.Hit(this, ray, maxDistance, out hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds { get { return Physics.WorldBounds(transform, m_Center, m_Size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 lScale = transform.lossyScale;
                float lRadius = m_Radius * Mathf.Max(Mathf.Abs(lScale.x), Mathf.Abs(lScale.y), Mathf.Abs(lScale.z));
                return new Bounds(transform.TransformPoint(m_Center), Vector3.one * lRadius * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 lSize = Vector3.one * m_Radius * 2f;
                lSize[m_Direction] = Mathf.Max(m_Height, m_Radius * 2f);
                return Physics.WorldBounds(transform, m_Center, lSize);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public virtual Bounds bounds { get { return Physics.WorldBounds(transform, m_Offset, Vector3.zero); } }

        internal bool Active { get { return m_Enabled && !m_Destroyed && gameObject.IsLive; } }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds { get { return Physics.WorldBounds(transform, offset, m_Size); } }
    }

    /// <summary>
    /// Holds velocity only: nothing moves or falls here, unlike Unity's Rigidbody, whose velocity
    /// the physics step integrates along with gravity and forces.
    /// </summary>
    public class Rigidbody : Component
    {

        public Vector3 velocity { get; set; }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        /// <summary>
        /// Unity's LayerMask also has GetMask, NameToLayer and LayerToName, which this stub lacks.
        /// </summary>
        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static HashSet<KeyValuePair<Component, Component>> s_Touching = new HashSet<KeyValuePair<Component, Component>>();

        // The axis-aligned box around a local box (pCenter, pSize) carried through the transform.
        internal static Bounds WorldBounds(Transform pTransform, Vector3 pCenter, Vector3 pSize)
        {
            Matrix4x4 lMatrix = pTransform.localToWorldMatrix;
            Bounds lBounds = new Bounds(lMatrix.MultiplyPoint3x4(pCenter), Vector3.zero);
            Vector3 lHalf = pSize * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                Vector3 lCorner = pCenter + new Vector3((i & 1) == 0 ? -lHalf.x : lHalf.x, (i & 2) == 0 ? -lHalf.y : lHalf.y, (i & 4) == 0 ? -lHalf.z : lHalf.z);
                lBounds.Encapsulate(lMatrix.MultiplyPoint3x4(lCorner));
            }
            return lBounds;
        }

        /// <summary>
        /// Tests the ray against the collider's axis-aligned world bounds. A sphere, capsule or
        /// rotated box is therefore hit wherever its enclosing box is, and the normal is a face of
        /// that box. Unity tests the collider's real shape and returns that surface's normal.
        /// </summary>
        internal static bool Hit(Collider pCollider, Ray pRay, float pMaxDistance, out RaycastHit pHit)
        {
            pHit = new RaycastHit();
            Bounds lBounds = pCollider.bounds;
            float lDistance;
            if (!pCollider.Active || !lBounds.IntersectRay(pRay, out lDistance) || lDistance > pMaxDistance)
                return false;
            Vector3 lPoint = pRay.GetPoint(lDistance);
            Vector3 lLocal = lPoint - lBounds.center, lExtents = lBounds.extents;
            int lAxis = 0;
            float lBest = -1f;
            for (int i = 0; i < 3; i++)
            {
                float lRatio = lExtents[i] > 0f ? Mathf.Abs(lLocal[i]) / lExtents[i] : 0f;
                if (lRatio > lBest)
                {
                    lBest = lRatio;
                    lAxis = i;
                }
            }
            Vector3 lNormal = Vector3.zero;
            lNormal[lAxis] = lLocal[lAxis] >= 0f ? 1f : -1f;
            pHit = new RaycastHit { m_Collider = pCollider, point = lPoint, normal = lNormal, distance = lDistance };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> lHits = new List<RaycastHit>();
            foreach (Object lObject in EngineLoop.SceneObjects(typeof(Collider), false))
            {
                Collider lCollider = (Collider)lObject;
                RaycastHit lHit;
                if ((layerMask & (1 << lCollider.gameObject.layer)) != 0 && Hit(lCollider, ray, maxDistance, out lHit))
                    lHits.Add(lHit);
            }
            // Hits come back nearest first here, while Unity's RaycastAll gives no guaranteed
            // order.
            lHits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return lHits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] lHits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = lHits.Length > 0 ? lHits[0] : new RaycastHit();
            return lHits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, maxDistance, layerMask).Length > 0;
        }

        // Each fixed step: OnTriggerEnter/Stay/Exit (2D: ...2D) on both objects of every pair of
        // enabled colliders, one of them a trigger, whose bounds start, go on or stop overlapping.
        internal static void CheckTriggers()
        {
            // Pairs need no Rigidbody here. Unity sends trigger messages only when at least one of
            // the two objects has a Rigidbody, or a Rigidbody2D for 2D colliders.
            HashSet<KeyValuePair<Component, Component>> lTouching = new HashSet<KeyValuePair<Component, Component>>();
            List<Component> l3D = new List<Component>(), l2D = new List<Component>();
            foreach (Object lObject in EngineLoop.SceneObjects(typeof(Component), false))
            {
                if (lObject is Collider && ((Collider)lObject).Active)
                    l3D.Add((Component)lObject);
                else if (lObject is Collider2D && ((Collider2D)lObject).Active)
                    l2D.Add((Component)lObject);
            }
            FindPairs(l3D, false, lTouching);
            FindPairs(l2D, true, lTouching);
            HashSet<KeyValuePair<Component, Component>> lBefore = s_Touching;
            s_Touching = lTouching;
            foreach (KeyValuePair<Component, Component> lPair in new List<KeyValuePair<Component, Component>>(lTouching))
                Send(lPair, lBefore.Contains(lPair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (KeyValuePair<Component, Component> lPair in lBefore)
                if (!lTouching.Contains(lPair) && IsActive(lPair.Key) && IsActive(lPair.Value))
                    Send(lPair, "OnTriggerExit");
        }

        static bool IsActive(Component pCollider)
        {
            return pCollider is Collider ? ((Collider)pCollider).Active : ((Collider2D)pCollider).Active;
        }

        static void FindPairs(List<Component> pColliders, bool p2D, HashSet<KeyValuePair<Component, Component>> pTouching)
        {
            for (int i = 0; i < pColliders.Count; i++)
            {
                for (int j = i + 1; j < pColliders.Count; j++)
                {
                    Component a = pColliders[i], b = pColliders[j];
                    if (a.gameObject == b.gameObject || !(IsTrigger(a) || IsTrigger(b)))
                        continue;
                    Bounds lA = Bounds(a), lB = Bounds(b);
                    bool lOverlap = p2D
                        ? lA.min.x <= lB.max.x && lA.max.x >= lB.min.x && lA.min.y <= lB.max.y && lA.max.y >= lB.min.y
                        : lA.Intersects(lB);
                    if (lOverlap)
                        pTouching.Add(new KeyValuePair<Component, Component>(a, b));
                }
            }
        }

        static bool IsTrigger(Component pCollider)
        {
            return pCollider is Collider ? ((Collider)pCollider).isTrigger : ((Collider2D)pCollider).isTrigger;
        }

        static Bounds Bounds(Component pCollider)
        {
            return pCollider is Collider ? ((Collider)pCollider).bounds : ((Collider2D)pCollider).bounds;
        }

        static void Send(KeyValuePair<Component, Component> pPair, string pMessage)
        {
            string lName = pPair.Key is Collider2D ? pMessage + "2D" : pMessage;
            SendTo(pPair.Key, lName, pPair.Value);
            SendTo(pPair.Value, lName, pPair.Key);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void SendTo(Component pCollider, string pMessage, Component pOther)
        {
            if (pCollider.m_Destroyed)
                return;
            Messages.SendTo(pCollider.gameObject, pMessage, pOther);
            Rigidbody lBody = pCollider is Collider ? ((Collider)pCollider).attachedRigidbody : null;
            if (lBody != null && lBody.gameObject != pCollider.gameObject)
                Messages.SendTo(lBody.gameObject, pMessage, pOther);
        }

        // When mouse button 0 goes down, the nearest enabled collider (3D or 2D) under the pointer,
        // seen through the cameras from the highest depth down, gets OnMouseDown.
        internal static void SendMouseEvents()
        {
            // Only OnMouseDown is sent here. Unity also sends OnMouseUp, OnMouseUpAsButton,
            // OnMouseDrag, OnMouseEnter, OnMouseOver and OnMouseExit.
            if (!Input.GetMouseButtonDown(0))
                return;
            List<Camera> lCameras = new List<Camera>(Camera.allCameras);
            lCameras.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (Camera lCamera in lCameras)
            {
                Ray lRay = lCamera.ScreenPointToRay(Input.mousePosition);
                Component lBest = null;
                float lBestDistance = float.MaxValue;
                foreach (Object lObject in EngineLoop.SceneObjects(typeof(Component), false))
                {
                    Component lCollider = lObject as Component;
                    float lDistance;
                    if (!(lCollider is Collider || lCollider is Collider2D) || !IsActive(lCollider) || (lCamera.eventMask & lCamera.cullingMask & (1 << lCollider.gameObject.layer)) == 0)
                        continue;
                    if (!HitForMouse(lCollider, lRay, out lDistance) || lDistance >= lBestDistance)
                        continue;
                    lBest = lCollider;
                    lBestDistance = lDistance;
                }
                if (lBest != null)
                {
                    Messages.SendTo(lBest.gameObject, "OnMouseDown", null);
                    return;
                }
            }
        }

        static bool HitForMouse(Component pCollider, Ray pRay, out float pDistance)
        {
            RaycastHit lHit;
            pDistance = 0f;
            if (pCollider is Collider)
            {
                if (!Hit((Collider)pCollider, pRay, Mathf.Infinity, out lHit))
                    return false;
                pDistance = lHit.distance;
                return true;
            }
            Bounds lBounds = ((Collider2D)pCollider).bounds;
            if (!new Plane(Vector3.forward, lBounds.center).Raycast(pRay, out pDistance))
                return false;
            Vector3 lPoint = pRay.GetPoint(pDistance);
            return lPoint.x >= lBounds.min.x && lPoint.x <= lBounds.max.x && lPoint.y >= lBounds.min.y && lPoint.y <= lBounds.max.y;
        }

        internal static void Clear() { s_Touching.Clear(); }
    }
}
