// Stands in for UnityEngine.UI's layout (LayoutGroup, VerticalLayoutGroup, ContentSizeFitter,
// LayoutRebuilder) and ScrollRect. A plain layout: groups line their active children up from the top-left corner,
// ScrollRect moves its content.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        protected List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeInHierarchy && child is RectTransform rt) list.Add(rt);
            }
            return list;
        }

        internal abstract void Arrange();
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        internal override void Arrange()
        {
            Rect area = ((RectTransform)transform).rect;
            float y = area.yMax;
            foreach (RectTransform child in Children())
            {
                Rect r = child.rect;
                child.localPosition = new Vector3(area.xMin + r.width * child.pivot.x, y - r.height * (1f - child.pivot.y), child.localPosition.z);
                y -= r.height;
            }
        }
    }

    // The host's fitters keep Unity's default fit mode, Unconstrained: they leave their rectangle's size as it is.
    public class ContentSizeFitter : UIBehaviour
    {
        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }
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
            LayoutGroup group = node.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        RectTransform ViewRect => transform as RectTransform;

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
