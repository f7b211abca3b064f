/*
 * Opens and closes the options panel with its background blocker. Opening first initializes the
 * optional profile panel, optionally on its settings tab. Closing re-applies the kingdom theme
 * when a kingdom is loaded. Awake points the canvas at the main camera and registers the panel as
 * a popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class OptionsPanelController : MonoBehaviour
    {
        [SerializeField] private GameObject _optionsBGBlocker;
        [SerializeField] private GameObject _optionsButtonPanel;
        [SerializeField] private GameObject _optionsMasterPanel;
        [Tooltip("Optional field")]
        [SerializeField] private PlayerProfileAndSettingsPanelController _playerProfilePanel;
        [SerializeField] private GameObject _appleRestoreTransactionsButton;

        private void Awake()
        {
            // Needs a Canvas on this object and TransitionManager.Instance to exist by Awake.
            GetComponent<Canvas>().worldCamera = TransitionManager.Instance.MainCamera;
            // Added once here; nothing in this class removes it.
            UIMasterController.Instance.PopupPanels.Add(_optionsMasterPanel);
        }

        public void ToggleOptionsPanel(bool openSettings = false)
        {
            // Ignored while the first tutorial is running.
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
                return;

            if (_optionsMasterPanel.activeSelf)
            {
                // Only in scenes where KingdomStateManager exists is the theme refreshed on close.
                if (KingdomStateManager.Instance != null)
                    KingdomStateManager.Instance.KingdomController.UpdateTheme(true);

                _optionsMasterPanel.SetActive(false);
                _optionsBGBlocker.SetActive(false);
            }
            else
            {
                if (_playerProfilePanel != null)
                {
                    _playerProfilePanel.Initialize();

                    if (openSettings)
                        _playerProfilePanel.OpenTab(3);
                }

                _optionsMasterPanel.gameObject.SetActive(true);
                _optionsBGBlocker.SetActive(true);
            }

            // The restore button is hidden on every toggle, whether the panel opens or closes.
            if(_appleRestoreTransactionsButton != null)
            {
                _appleRestoreTransactionsButton.SetActive(false);
            }
        }

        public void RestoreAppleTransactions()
        {
            ProductManager.Instance.RestoreTransactions();
        }

        internal void SetOptionsButtonActive(bool value)
        {
            _optionsButtonPanel.SetActive(value);
        }
    }
}
