// Stand-in for UnityEngine.TextAsset: a named text asset (the host loads the shipped data files into these).

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;

        public override string ToString() => m_Text;
    }
}
