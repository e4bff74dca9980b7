// Stands in for UnityEngine.Transform: the hierarchy and local/world position, rotation and scale maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public bool hasChanged { get; set; }

        void Changed() { hasChanged = true; }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.normalized; Changed(); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; Changed(); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies local scales up the parent chain axis by axis and ignores rotation. Unity
            // derives lossyScale from the world matrix, so under a rotated parent with non-uniform
            // scale the two values differ.
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 lLocal = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? lLocal : m_Parent.localToWorldMatrix * lLocal;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform lCurrent = this;
                while (lCurrent.m_Parent != null)
                    lCurrent = lCurrent.m_Parent;
                return lCurrent;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
                return;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make " + name + " a child of its own descendant " + parent.name);
                return;
            }
            Vector3 lPosition = position;
            Quaternion lRotation = rotation;
            Vector3 lScale = lossyScale;
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = lPosition;
                rotation = lRotation;
                if (m_Parent != null)
                {
                    Vector3 lParentScale = m_Parent.lossyScale;
                    m_LocalScale = new Vector3(Div(lScale.x, lParentScale.x), Div(lScale.y, lParentScale.y), Div(lScale.z, lParentScale.z));
                }
                else
                {
                    m_LocalScale = lScale;
                }
            }
            Changed();
            EngineLoop.SyncHierarchy(m_GameObject);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        internal void AttachTo(Transform pParent)
        {
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = pParent;
            if (pParent != null)
                pParent.m_Children.Add(this);
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }

        /// <summary>
        /// Enumerates a copy of the children taken at the call, so changing the hierarchy inside a
        /// foreach does not skip or repeat children. Unity's enumerator reads the live child list
        /// by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

        public Transform Find(string n)
        {
            Transform lCurrent = this;
            foreach (string lPart in n.Split('/'))
            {
                Transform lNext = null;
                foreach (Transform lChild in lCurrent.m_Children)
                {
                    if (lChild.name == lPart)
                    {
                        lNext = lChild;
                        break;
                    }
                }
                if (lNext == null)
                    return null;
                lCurrent = lNext;
            }
            return lCurrent;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform parent)
        {
            for (Transform lCurrent = this; lCurrent != null; lCurrent = lCurrent.m_Parent)
                if (lCurrent == parent)
                    return true;
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent is left where it is. In Unity, SetSiblingIndex on a
            // root object also reorders it among the scene's root objects.
            if (m_Parent == null)
                return;
            List<Transform> lSiblings = m_Parent.m_Children;
            lSiblings.Remove(this);
            lSiblings.Insert(Mathf.Clamp(index, 0, lSiblings.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion lRotation = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRotation = m_LocalRotation * lRotation;
            else
                rotation = lRotation * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
                axis = TransformDirection(axis);
            rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 lForward = worldPosition - position;
            if (lForward.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(lForward, worldUp);
        }
    }
}
