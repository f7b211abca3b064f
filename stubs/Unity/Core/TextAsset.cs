// Stand-in for UnityEngine.TextAsset: a named text asset (the host loads the shipped data files into these).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;
        private byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;
        public byte[] bytes => m_Bytes ??= Encoding.UTF8.GetBytes(m_Text);
        public long dataSize => bytes.LongLength;

        public override string ToString() => m_Text;
    }
}
