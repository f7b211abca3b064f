// Stands in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text) and GraphicRaycaster.
// Nothing is drawn: each graphic holds its settings; GraphicRaycaster finds the graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // Adds every active raycast-target graphic of this canvas that contains the pointer position.
        internal void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            Camera camera = canvas != null ? canvas.worldCamera : null;
            int sortingOrder = canvas != null ? canvas.sortingOrder : 0;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic graphic = graphics[i];
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget) continue;
                if (!UIGeometry.Contains(graphic.rectTransform, eventData.position, camera)) continue;
                resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, sortingOrder = sortingOrder, depth = i });
            }
        }
    }

    static class UIGeometry
    {
        // True when the screen point lies inside the rectangle (in world space; through the camera when the canvas has one).
        internal static bool Contains(RectTransform rect, Vector2 screenPoint, Camera camera)
        {
            if (rect == null) return false;
            Vector3 point = screenPoint;
            if (camera != null)
                point = camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float minX = Mathf.Min(corners[0].x, corners[2].x), maxX = Mathf.Max(corners[0].x, corners[2].x);
            float minY = Mathf.Min(corners[0].y, corners[2].y), maxY = Mathf.Max(corners[0].y, corners[2].y);
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }
    }
}
