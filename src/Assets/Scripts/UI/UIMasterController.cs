using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Master class that holds lists of panels so that they can be opened and closed without targeting them throughout
    /// the rest of the source code. Also holds objects that can be hidden when a panel is opened.
    /// </summary>
    public class UIMasterController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no duplicate check, so the last instance to wake is the one used.
        /// It is null before any Awake has run.
        /// </summary>
        public static UIMasterController Instance;

        /// <summary>
        /// This button is commonly responsible to open one or multiple panels and make visible and interactable certain buttons.
        /// </summary>
        public List<PanelControlButton> PanelControlButtons = new List<PanelControlButton>();
        
        /// <summary>
        /// Panels whose content is refreshed by <see cref="UpdateUI"/> and whose open state is checked by <see cref="GetUIState"/>.
        /// </summary>
        public List<PanelControllerBase> PanelControllers = new List<PanelControllerBase>();
        
        /// <summary>
        /// White list elements in order to call the method <see cref="PanelControllerBase.UpdateEverySecond"/>
        /// ever second to update visual representation of the panel if activate and corresponded.
        /// </summary>
        public List<PanelControllerBase> UpdatesEverySecond = new List<PanelControllerBase>();
        
        /// <summary>
        /// White list elements in order to create a relationship between the panels on the game and
        /// check if any panel is open. If the list contains at least one element that is opened will lock all button (or method)
        /// that open panels or popups.
        /// </summary>
        public List<GameObject> PopupPanels = new List<GameObject>();
        
        /// <summary>
        /// Any active object here makes GetUIState report a panel as open, in addition to
        /// PanelControllers.
        /// </summary>
        [SerializeField] private List<GameObject> OtherElementsToTrack = new List<GameObject>();

        public LayerMask TestUiLayer;
        
        /// <summary>
        /// Indicate if there is any restrictive panels open at the moment and this check against <see cref="PanelControllers"/>
        /// </summary>
        /// <returns>True if any restrictive panels are open</returns>
        public bool IsRestrictivePanels => PanelControllers.Exists(o => o.gameObject.activeSelf && o.IsRestrictivePanel);
        
        /// <summary>
        /// Indicate if there is any restrictive popup panels open at the moment and this check against <see cref="PopupPanels"/>
        /// </summary>
        /// <returns>True if any restrictive panels are open</returns>
        public bool IsRestrictivePopups => PopupPanels.Exists(o => o.gameObject.activeSelf);

        /// <summary>
        /// Indicates if the player clicks on a UI element. Used to close panels not clicked on.
        /// </summary>
        public bool UIElementClicked;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Debug shortcut for a manual full refresh.
            if (Utility.GetDebugKeyDown("u"))
            {
                UpdateUI();
            }
        }

        public UIState GetUIState()
        {
            // We need this function because it could be that a restrictive panel is deactivated the same frame the event is attempted to be handled, in which case it would still be restrictive when it shouldn't
            var uiState = UIState.NoRestrictions;
            // Unlike IsRestrictivePanels, any active controller counts here, restrictive or not.
            foreach (var controller in PanelControllers)
            {
                if (controller.gameObject.activeSelf)
                {
                    uiState = UIState.PanelOrPanelsOpened;
                    break;
                }
            }

            foreach (var gameObjectsToCheck in OtherElementsToTrack)
            {
                if (gameObjectsToCheck.activeSelf)
                {
                    uiState = UIState.PanelOrPanelsOpened;
                    break;
                }
            }

            // The What's New popup and the popup manager are checked on their own, so they count
            // even when not listed in PanelControllers or OtherElementsToTrack.
            if (GenericManager<PopupManager>.Instance.WhatsNewPopup.gameObject.activeSelf)
            {
                uiState = UIState.PanelOrPanelsOpened;
            }
            if (GenericManager<PopupManager>.Instance.PopupsOpen)
            {
                uiState = UIState.PanelOrPanelsOpened;
            }

            return uiState;
        }

        public bool TogglePanelControlButtonIsActive()
        {
            // Returns true if any control button has at least one open element. The loop does not
            // stop early, but the result is the same.
            var toggleButtonIsActive = false;
            foreach (var panelControlButton in PanelControlButtons)
            {
                if (panelControlButton.AtLeastOneControlledElementIsOpen())
                {
                    toggleButtonIsActive = true;
                }
            }
            
            return toggleButtonIsActive;
        }

        protected void OnEnable()
        {
            InputManager.OnLeftMouseReleased += HandleLeftMouseButtonUp;
            InputManager.OnLeftMousePressed += HandleLeftMouseButtonDown;
        }

        protected void OnDisable()
        {
            InputManager.OnLeftMouseReleased -= HandleLeftMouseButtonUp;
            InputManager.OnLeftMousePressed -= HandleLeftMouseButtonDown;
        }

        protected void HandleLeftMouseButtonUp()
        {
            foreach (var pcb in PanelControlButtons)
            {
                // UI elements set UIElementClicked during the click, so this has to run after
                // their handlers. A click on empty space closes every button marked
                // CloseOnEmptyClick.
                if (pcb.CloseOnEmptyClick && !UIElementClicked)
                {
                    pcb.SetActiveStatusToAllElements(false);
                }
            }
            // Cleared after every release so the flag covers a single click only.
            UIElementClicked = false;
        }

        protected void HandleLeftMouseButtonDown()
        {
        }

        public void CloseAllPanelControlButtons()
        {
            foreach (var pcb in PanelControlButtons)
            {
                pcb.SetActiveStatusToAllElements(false);
            }
        }

        /// <summary>
        /// Iterates on all instances of <see cref="PanelControllers"/> and calls their method UpdateContent. Also calls
        /// <see cref="PanelControlButton.UpdateButton"/> on <see cref="PanelControlButtons"/> to ensure they
        /// represents themselves properly according to their conditions.
        /// </summary>
        public void UpdateUI()
        {
            foreach (var panel in PanelControllers)
            {
                panel.UpdateContent();
            }
            
            foreach (var panelControlButton in PanelControlButtons)
            {
                panelControlButton.UpdateButton();
            }
        }

        /// <summary>
        /// Iterates on all instances of <see cref="UpdatesEverySecond"/> and calls their UpdateEverySecond method.
        /// </summary>
        public void UpdateUIElementsEverySecond()
        {
            // No active check is made here. Every listed panel is called each time.
            foreach (var updated in UpdatesEverySecond)
            {
                updated.UpdateEverySecond();
            }
        }
    }
}
