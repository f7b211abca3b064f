/*
 * Routes the Escape key to the most recently enabled EscapeButton that has Inspector-assigned
 * listeners, kept in a static list; only that last entry reacts. If the list is empty, the UI is
 * on the front kingdom screen, no popups are open and the game is in the kingdom state, Escape
 * opens the exit confirmation instead. The static IsPressable flag suspends all handling.
 */
namespace SiegeCastles
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityUtilities;

    public class EscapeButton : MonoBehaviour
    {
        public static bool IsPressable = true;
        private static List<EscapeButton> _buttons = new List<EscapeButton>();

        [SerializeField]
        public UnityEvent _onPressed;

        private void OnEnable()
        {
            // GetPersistentEventCount counts only listeners set in the Inspector, so a button
            // whose listeners are all added at runtime never joins the list.
            if (this._onPressed.GetPersistentEventCount() > 0)
            {
                _buttons.Add(this);
            }
        }

        private void OnDisable()
        {
            // Removal keeps the list's last entry pointing at an enabled button.
            _buttons.Remove(this);
        }

        private void Update()
        {
            if (!IsPressable)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_buttons.Count > 0)
                {
                    if (_buttons[_buttons.Count - 1] == this)
                    {
                        this.OnPressed();
                    }
                }
                else if (UIMasterController.Instance != null && UIMasterController.Instance.GetUIState() == UIState.KingdomScreenFront)
                {
                    if (!GenericManager<PopupManager>.Instance.PopupsOpen && GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom)
                    {
                        GenericManager<PopupManager>.Instance.ExitConfirmationPopup.ShowPopup();
                    }
                }
            }
        }

        public void OnPressed()
        {
            if (_onPressed != null)
            {
                this._onPressed.Invoke();
            }
        }

        public void SetPressable(bool value)
        {
            EscapeButton.IsPressable = value;
        }
    }
}
