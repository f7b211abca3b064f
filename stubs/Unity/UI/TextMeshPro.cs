// Stands in for TextMesh Pro (TMPro): text components holding their text and style, a plain character layout
// (fixed advance per character, <sprite=N> tags become sprite characters), and TMP_InputField.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0x0, Strikethrough = 0x40
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public struct TMP_CharacterInfo
    {
        public TMP_SpriteAsset spriteAsset;
        public int spriteIndex;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex(@"<(/?)([a-zA-Z\-]+)(?:\s*=\s*""?([^"">]*)""?)?(?:\s+([a-zA-Z]+)\s*=\s*""?([^"">]*)""?)*\s*>");
        static TMP_SpriteAsset s_DefaultSpriteAsset;

        protected string m_text = "";
        protected float m_fontSize = 36f;
        protected FontStyles m_fontStyle = FontStyles.Normal;
        protected TMP_SpriteAsset m_spriteAsset;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }

        // The sprite asset that <sprite=N> tags draw from (TMP's default sprite asset when none is set).
        public TMP_SpriteAsset spriteAsset
        {
            get
            {
                if (m_spriteAsset != null) return m_spriteAsset;
                if (s_DefaultSpriteAsset == null)
                {
                    s_DefaultSpriteAsset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
                    s_DefaultSpriteAsset.name = "Default Sprite Asset";
                }
                return s_DefaultSpriteAsset;
            }
            set => m_spriteAsset = value;
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            return Layout(text ?? "");
        }

        // Lays the characters out on lines from the top-left corner of the text's rectangle, in its local space:
        // each glyph advances half the font size, a sprite the full font size; lines are 1.2 font sizes apart.
        TMP_TextInfo Layout(string source)
        {
            var info = new TMP_TextInfo();
            var chars = new List<TMP_CharacterInfo>();
            float lineHeight = m_fontSize * 1.2f;
            float left = 0f, top = 0f;
            RectTransform rt = rectTransform;
            if (rt != null)
            {
                Rect r = rt.rect;
                left = r.xMin;
                top = r.yMax;
            }
            float x = left;
            int line = 0;

            void Add(TMP_SpriteAsset asset, int spriteIndex, float advance)
            {
                float y = top - line * lineHeight;
                chars.Add(new TMP_CharacterInfo
                {
                    spriteAsset = asset,
                    spriteIndex = spriteIndex,
                    topLeft = new Vector3(x, y, 0f),
                    topRight = new Vector3(x + advance, y, 0f),
                    bottomLeft = new Vector3(x, y - m_fontSize, 0f),
                    bottomRight = new Vector3(x + advance, y - m_fontSize, 0f),
                });
                x += advance;
            }

            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                if (c == '<')
                {
                    Match m = s_Tag.Match(source, i);
                    if (m.Success && m.Index == i)
                    {
                        if (m.Groups[1].Value.Length == 0 && m.Groups[2].Value.Equals("sprite", StringComparison.OrdinalIgnoreCase))
                        {
                            string value = m.Groups[3].Success && m.Groups[3].Value.Length > 0 ? m.Groups[3].Value : null;
                            for (int k = 0; value == null && k < m.Groups[4].Captures.Count; k++)
                            {
                                if (m.Groups[4].Captures[k].Value.Equals("index", StringComparison.OrdinalIgnoreCase))
                                    value = m.Groups[5].Captures[k].Value;
                            }
                            int.TryParse(value, out int spriteIndex);
                            Add(spriteAsset, spriteIndex, m_fontSize);
                        }
                        i += m.Length;
                        continue;
                    }
                }
                if (c == '\n')
                {
                    Add(null, 0, 0f);
                    line++;
                    x = left;
                }
                else
                {
                    Add(null, 0, m_fontSize * 0.5f);
                }
                i++;
            }

            int capacity = 8;
            while (capacity < chars.Count) capacity *= 2;
            info.characterInfo = new TMP_CharacterInfo[capacity];
            chars.CopyTo(info.characterInfo);
            return info;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        protected string m_Text = "";
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField() { }

        public void MoveToEndOfLine(bool shift, bool ctrl) { }
    }
}
