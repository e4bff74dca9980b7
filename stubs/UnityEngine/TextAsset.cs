// Stands in for UnityEngine.TextAsset: the contents of a text file under Resources/.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] pBytes) { m_Bytes = pBytes; }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public string text
        {
            get
            {
                string lText = Encoding.UTF8.GetString(m_Bytes);
                return lText.Length > 0 && lText[0] == '\uFEFF' ? lText.Substring(1) : lText;
            }
        }

        public override string ToString() { return text; }
    }
}
