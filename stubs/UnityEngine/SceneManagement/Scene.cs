// Stands in for UnityEngine.SceneManagement.Scene: the loaded scene, named "Scene<index>".
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int m_BuildIndex;

        internal Scene(int pBuildIndex) { m_BuildIndex = pBuildIndex; }

        static string NameOf(int pBuildIndex) { return "Scene" + pBuildIndex; }

        public int buildIndex { get { return m_BuildIndex; } }
        public string name { get { return m_BuildIndex < 0 ? "" : NameOf(m_BuildIndex); } }
        public bool IsValid() { return m_BuildIndex >= 0; }
    }
}
