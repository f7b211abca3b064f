/*
 * Abstract base for panels that hold task cards in one or two scroll views. Subclasses supply
 * UpdateContent and UpdateEverySecond. Initialize adds the panel to
 * UIMasterController.PanelControllers and clears _initialize. UpdateAcceptButtonStatus keeps the
 * accept button's interactability and its tint in step. RebuildLayout forces the visible scroll
 * contents to lay out at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public abstract class PanelControllerBase : MonoBehaviour
    {
        [Header("Panel Controller Base")]
        [SerializeField] protected Button _acceptButton;
        [SerializeField] protected Image _acceptButtonImage;
        [SerializeField] protected Color _buttonIsActiveColor;
        [SerializeField] protected Color _buttonIsDeActiveColor;
        [Tooltip("Drag here reference to medium size scroll panel that is parent to cards")]
        public ScrollRect ScrollPanel1;
        [Tooltip("Drag here reference to large size scroll panel that is parent to cards")]
        public ScrollRect ScrollPanel2;
        public Transform RerollPanel;
        [Tooltip("Drag here TaskGardController prefab")]
        public GameObject CardPrefab;
        [SerializeField] protected TimeDisplayController _timeSkipDisplay;
        [SerializeField] protected Button _timeSkipButton;
        /// <summary>
        /// Starts true and is set false only by Initialize, so a subclass can test it to run its
        /// setup a single time.
        /// </summary>
        protected bool _initialize = true;
        public bool IsRestrictivePanel = true;

        public abstract void UpdateContent();
        public abstract void UpdateEverySecond();

        /// <summary>
        /// The flag is cleared even when UIMasterController.Instance is null, in which case the
        /// panel is not added to the list.
        /// </summary>
        protected virtual void Initialize()
        {
            if (UIMasterController.Instance != null)
            {
                UIMasterController.Instance.PanelControllers.Add(this);
            }

            _initialize = false;
        }

        protected virtual void UpdateAcceptButtonStatus(bool buttonIsActive)
        {
            _acceptButton.interactable = buttonIsActive;

            // The colour is chosen by reading interactable back after setting it, so the image
            // always matches the button's real state.
            if (_acceptButton.interactable)
            {
                _acceptButtonImage.color = _buttonIsActiveColor;
            }
            else
            {
                _acceptButtonImage.color = _buttonIsDeActiveColor;
            }
        }

        public virtual void UpdateTaskInfo()
        {
        }

        /// <summary>
        /// Each scroll panel is checked on its own, so either may be unassigned or hidden.
        /// activeSelf looks only at the panel's own flag, not at its parents.
        /// ForceRebuildLayoutImmediate recalculates sizes now rather than at the end of the frame.
        /// </summary>
        public virtual void RebuildLayout()
        {
            // Invokes layout rebuild to fix task gard panel slider.

            if (ScrollPanel1 != null && ScrollPanel1.gameObject.activeSelf)
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollPanel1.content);
            if (ScrollPanel2 != null && ScrollPanel2.gameObject.activeSelf)
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollPanel2.content);
        }
    }
    
}
