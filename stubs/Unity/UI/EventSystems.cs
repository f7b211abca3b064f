// Stands in for UnityEngine.EventSystems: the event system (selection, UI raycasts), pointer event data and EventTrigger;
// and tells the host what shown graphic covering the screen catches a press meant for a UI object (UnityEngine.StandIn.Blockers).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public InputButton button;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int sortingOrder;
        public int depth;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public void SetSelectedGameObject(GameObject selected) { }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        // Every graphic under the screen point, on canvases whose GraphicRaycaster is enabled, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => Raycast(eventData, raycastResults);

        internal static void Raycast(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GraphicRaycaster raycaster in FindObjectsOfType<GraphicRaycaster>())
            {
                if (!raycaster.isActiveAndEnabled) continue;
                raycaster.Raycast(eventData, raycastResults);
            }
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder
                ? b.sortingOrder.CompareTo(a.sortingOrder)
                : b.depth.CompareTo(a.depth));
        }
    }

    public enum EventTriggerType
    {
PointerDown = 2, PointerUp = 3, PointerClick = 4,
        Drag = 5, 
    }

    // Calls the callbacks registered for an event type when that event reaches the object.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
            set => m_Delegates = value;
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.EventSystems;

    /// <summary>For the host: what catches a press before it reaches a UI object, as Unity's raycast finds it.</summary>
    public static class Blockers
    {
        /// <summary>
        /// The topmost shown raycast-target graphic that covers the whole screen (a screen-blocking popup, a tutorial's raycast
        /// blocker) on a canvas sorted above the object's, and does not hold it: Unity's raycast finds it first, so it catches
        /// a press meant for the object. Null if there is none.
        /// </summary>
        public static GameObject Over(GameObject target)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>();
            int order = canvas != null ? canvas.sortingOrder : 0;
            var corner = new List<RaycastResult>();
            var farCorner = new List<RaycastResult>();
            EventSystem.Raycast(new PointerEventData(null) { position = Vector2.zero }, corner);
            EventSystem.Raycast(new PointerEventData(null) { position = new Vector2(Screen.width, Screen.height) }, farCorner);
            RaycastResult blocker = corner.Find(hit => hit.sortingOrder > order && !target.transform.IsChildOf(hit.gameObject.transform)
                && farCorner.Exists(other => other.gameObject == hit.gameObject));
            return blocker.gameObject;
        }
    }
}
