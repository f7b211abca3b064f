// Stands in for UnityEngine.UI's layout (LayoutGroup, VerticalLayoutGroup, ContentSizeFitter,
// LayoutRebuilder) and ScrollRect. A plain layout: groups line their active children up from the top-left corner,
// fitters size their rectangle to what it holds (a group's children, or a text), ScrollRect moves its content.
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        protected float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        protected List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeInHierarchy && child is RectTransform rt) list.Add(rt);
            }
            return list;
        }

        internal abstract Vector2 PreferredSize();
        internal abstract void Arrange();
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        internal override Vector2 PreferredSize()
        {
            List<RectTransform> children = Children();
            float width = 0f, height = 0f;
            foreach (RectTransform child in children)
            {
                width = Mathf.Max(width, child.rect.width);
                height += child.rect.height;
            }
            if (children.Count > 1) height += m_Spacing * (children.Count - 1);
            return new Vector2(width, height);
        }

        internal override void Arrange()
        {
            Rect area = ((RectTransform)transform).rect;
            float y = area.yMax;
            foreach (RectTransform child in Children())
            {
                Rect r = child.rect;
                child.localPosition = new Vector3(area.xMin + r.width * child.pivot.x, y - r.height * (1f - child.pivot.y), child.localPosition.z);
                y -= r.height + m_Spacing;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        FitMode m_HorizontalFit = FitMode.Unconstrained;
        FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        public virtual void SetLayoutHorizontal() => Fit(0, m_HorizontalFit);

        public virtual void SetLayoutVertical() => Fit(1, m_VerticalFit);

        void Fit(int axis, FitMode mode)
        {
            RectTransform rt = transform as RectTransform;
            if (mode == FitMode.Unconstrained || rt == null) return;
            Vector2 size = ContentSize(rt);
            rt.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size[axis]);
        }

        // What the rectangle holds: its layout group's children, else its text, else its own size.
        static Vector2 ContentSize(RectTransform rt)
        {
            LayoutGroup group = rt.GetComponent<LayoutGroup>();
            if (group != null) return group.PreferredSize();
            TMP_Text text = rt.GetComponent<TMP_Text>();
            if (text != null) return text.GetPreferredSize();
            return rt.rect.size;
        }
    }

    public static class LayoutRebuilder
    {
        // Lays out the whole tree under the rectangle at once, innermost first.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Rebuild(layoutRoot);
        }

        static void Rebuild(Transform node)
        {
            if (!node.gameObject.activeInHierarchy) return;
            foreach (Transform child in node) Rebuild(child);
            foreach (ContentSizeFitter fitter in node.GetComponents<ContentSizeFitter>())
            {
                if (!fitter.enabled) continue;
                fitter.SetLayoutHorizontal();
                fitter.SetLayoutVertical();
            }
            LayoutGroup group = node.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;
        RectTransform m_Viewport;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // 1 = content scrolled to its top, 0 = to its bottom (content hangs from the top of the view).
        public float verticalNormalizedPosition
        {
            get
            {
                float range = ScrollRange();
                if (m_Content == null || range <= 0f) return 1f;
                return Mathf.Clamp01(1f - m_Content.anchoredPosition.y / range);
            }
            set
            {
                if (m_Content == null) return;
                float range = Mathf.Max(0f, ScrollRange());
                Vector2 position = m_Content.anchoredPosition;
                position.y = (1f - Mathf.Clamp01(value)) * range;
                m_Content.anchoredPosition = position;
            }
        }

        float ScrollRange()
        {
            RectTransform view = ViewRect;
            if (m_Content == null || view == null) return 0f;
            return m_Content.rect.height - view.rect.height;
        }
    }
}
