// Stands in for UnityEngine.UI's selectables (Selectable, Button, Toggle, ToggleGroup, Slider) and ColorBlock:
// they hold their state and raise their events as Unity's do; a pointer click reaches them through OnPointerClick, a press
// or drag a slider through OnPointerDown/OnDrag.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
        };
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        public virtual bool IsInteractable() => m_Interactable;

        protected bool IsActive() => isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        // Unity's Button reaches its click through Press (a SendMessage("Press") clicks it as a submit does).
        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_Group != null && m_IsOn && IsActive())
                    m_Group.NotifyToggleOn(this, true);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    // Keeps at most one of its toggles on (the toggles name it as their group).
    public class ToggleGroup : UIBehaviour
    {
        bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        Toggle[] Toggles()
        {
            return Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.isActiveAndEnabled);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle other in Toggles())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => Array.Exists(Toggles(), t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        protected float m_Value;
        RectTransform m_HandleRect;

        public SliderEvent onValueChanged = new SliderEvent();

        // Unity's default range, 0 to 1 (the game sets no other).
        public virtual float value
        {
            get => m_Value;
            set
            {
                float newValue = Mathf.Clamp01(value);
                if (m_Value == newValue) return;
                m_Value = newValue;
                UpdateVisuals();
                onValueChanged.Invoke(newValue);
            }
        }

        /// <summary>The handle, which stands at the value along its parent: the area a press or drag maps to a value (left to right).</summary>
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }

        public virtual void OnPointerDown(PointerEventData eventData) => UpdateDrag(eventData);

        public virtual void OnDrag(PointerEventData eventData) => UpdateDrag(eventData);

        // The value at the pointer's place along the handle's area (through the canvas camera, if any).
        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform area = m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() || area == null || area.rect.width <= 0f) return;
            Canvas canvas = GetComponentInParent<Canvas>();
            Vector3 world = canvas != null && canvas.worldCamera != null ? canvas.worldCamera.ScreenToWorldPoint(eventData.position) : (Vector3)eventData.position;
            float along = area.InverseTransformPoint(world).x - area.rect.x;
            value = along / area.rect.width;
        }

        // The handle's anchors move to the value, its anchored position kept (as Unity's RectTransform keeps it).
        void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            Vector2 position = m_HandleRect.anchoredPosition;
            m_HandleRect.anchorMin = new Vector2(m_Value, m_HandleRect.anchorMin.y);
            m_HandleRect.anchorMax = new Vector2(m_Value, m_HandleRect.anchorMax.y);
            m_HandleRect.anchoredPosition = position;
        }
    }
}
