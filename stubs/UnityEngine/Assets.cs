// Stands in for Unity's render assets (Texture, Texture2D, Shader, ShaderVariantCollection, Material, Mesh): they keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        internal Shader() { }

        // Every shader name exists here: the first Find of a name creates it.
        public static Shader Find(string name)
        {
            // Unity's Find returns null for a name that matches no shader; here every name gets a
            // shader.
            Shader lShader;
            if (!s_Shaders.TryGetValue(name, out lShader) || lShader == null)
            {
                lShader = new Shader { name = name };
                s_Shaders[name] = lShader;
            }
            return lShader;
        }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// Only sets the flag, whereas Unity compiles the collection's shader variants.
        /// </summary>
        public void WarmUp() { isWarmedUp = true; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        [SerializeField] Shader m_Shader;

        internal Material() { }

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            CopyStateFrom(source);
        }

        internal override void CopyStateFrom(Object pSource)
        {
            Material lSource = pSource as Material;
            if (lSource == null)
                return;
            m_Properties.Clear();
            foreach (KeyValuePair<string, object> lEntry in lSource.m_Properties)
                m_Properties[lEntry.Key] = lEntry.Value;
            renderQueue = lSource.renderQueue;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset
        {
            get { Vector4 lST = Get("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); return new Vector2(lST.z, lST.w); }
            set { Vector4 lST = Get("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); SetVector("_MainTex_ST", new Vector4(lST.x, lST.y, value.x, value.y)); }
        }

        T Get<T>(string pName, T pDefault)
        {
            object lValue;
            return m_Properties.TryGetValue(pName, out lValue) && lValue is T ? (T)lValue : pDefault;
        }

        /// <summary>
        /// Only tells whether the name was set on this material, whereas Unity asks whether the
        /// material's shader declares the property.
        /// </summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// UVs for a channel other than 0 are dropped here, whereas Unity stores channels 0 to 7.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and the whole triangle list is replaced, whereas Unity sets
        /// only that submesh's triangles.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { m_Triangles = (int[])triangles.Clone(); }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds lBounds = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 lVertex in m_Vertices)
                lBounds.Encapsulate(lVertex);
            bounds = lBounds;
        }

        // Each vertex gets the normalised sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            Vector3[] lNormals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 lNormal = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                lNormals[a] += lNormal;
                lNormals[b] += lNormal;
                lNormals[c] += lNormal;
            }
            for (int i = 0; i < lNormals.Length; i++)
                lNormals[i] = lNormals[i].normalized;
            m_Normals = lNormals;
        }
    }
}
