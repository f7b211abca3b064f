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
        Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10,
        SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200,
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public TMP_SpriteAsset spriteAsset;
        public int spriteIndex;
        public int lineNumber;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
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
            var info = new TMP_TextInfo(this);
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

            void Add(char c, bool visible, TMP_SpriteAsset asset, int spriteIndex, float advance, int sourceIndex)
            {
                float y = top - line * lineHeight;
                chars.Add(new TMP_CharacterInfo
                {
                    character = c,
                    index = sourceIndex,
                    isVisible = visible,
                    spriteAsset = asset,
                    spriteIndex = spriteIndex,
                    lineNumber = line,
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
                            int spriteIndex = 0;
                            string value = m.Groups[3].Success && m.Groups[3].Value.Length > 0 ? m.Groups[3].Value : null;
                            for (int k = 0; value == null && k < m.Groups[4].Captures.Count; k++)
                            {
                                if (m.Groups[4].Captures[k].Value.Equals("index", StringComparison.OrdinalIgnoreCase))
                                    value = m.Groups[5].Captures[k].Value;
                            }
                            int.TryParse(value, out spriteIndex);
                            Add('\uE000', true, spriteAsset, spriteIndex, m_fontSize, i);
                        }
                        i += m.Length;
                        continue;
                    }
                }
                if (c == '\n')
                {
                    Add(c, false, null, 0, 0f, i);
                    line++;
                    x = left;
                }
                else
                {
                    Add(c, !char.IsWhiteSpace(c), null, 0, m_fontSize * 0.5f, i);
                }
                i++;
            }

            info.characterCount = chars.Count;
            info.lineCount = chars.Count == 0 ? 0 : line + 1;
            int capacity = 8;
            while (capacity < chars.Count) capacity *= 2;
            info.characterInfo = new TMP_CharacterInfo[capacity];
            chars.CopyTo(info.characterInfo);
            return info;
        }

        // Width and height the laid-out text takes (used by layout).
        internal Vector2 GetPreferredSize()
        {
            TMP_TextInfo info = Layout(m_text);
            float width = 0f;
            for (int k = 0; k < info.characterCount; k++)
                width = Mathf.Max(width, info.characterInfo[k].topRight.x - info.characterInfo[0].topLeft.x);
            return new Vector2(width, info.lineCount * m_fontSize * 1.2f);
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

        int m_CaretPosition;
        bool m_Focused;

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
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            m_CaretPosition = Mathf.Min(m_CaretPosition, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        public bool isFocused => m_Focused;

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
            m_CaretPosition = m_Text.Length;
        }
    }
}
