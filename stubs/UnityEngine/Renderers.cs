// Stands in for Unity's renderers and MeshFilter: they keep their materials and settings; bounds follow the transform.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal bool m_Visible;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool useLightProbes { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = false;
            }
        }

        // As Unity: the first read gives this renderer its own copies of its materials.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[] { new Material(Shader.Find("Standard")) };
                return materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null)
                            m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        // The local bounds of the mesh (a unit cube without one) carried through the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter lFilter = GetComponent<MeshFilter>();
                Bounds lLocal = lFilter != null && lFilter.sharedMesh != null ? lFilter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBounds(transform, lLocal.center, lLocal.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        /// <summary>
        /// Does nothing in this stub; Unity's Clear removes every point the trail has laid down.
        /// </summary>
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh mesh
        {
            // Returns the very mesh held as sharedMesh, so edits through mesh also change every
            // other filter sharing it; Unity duplicates an assigned mesh on first read and returns
            // that copy.
            get
            {
                if (m_Mesh == null)
                    m_Mesh = new Mesh();
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
