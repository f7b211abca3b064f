/*
 * Shows a blocking offline popup with a loading spinner while the server connection is missing.
 * Update polls every frame: forced mode freezes the popup, disabled auto-activation closes it, and
 * otherwise it follows PlayFabManager.HasServerConnection, except during the first tutorial.
 * ForceShowPopup and ForceClosePopup bypass the polling. PausePopup hides or restores the visuals
 * without changing the active flag.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class AlwaysOnlinePopup : MonoBehaviour
    {
        [SerializeField] private GameObject _visualElements = null;
        [SerializeField] private LoadingSpinnerController _loadingSpinnerController = null;

        private bool _autoActivate = false;
        private bool _isActive = false;
        private bool _isForcing = false;

        private void Update()
        {
            // While forced, polling leaves the popup as ForceShowPopup set it until
            // ForceClosePopup runs.
            if (_isForcing)
            {
                return;
            }

            if (!_autoActivate)
            {
                if (_isActive)
                {
                    ClosePopup();
                }

                return;
            }

            // During the first tutorial, a lost connection does not open the popup, and a popup
            // that is already open is closed.
            if (!PlayFabManager.HasServerConnection && !ActivationShouldBeBlocked())
            {
                if (!_isActive)
                {
                    ShowPopup();
                }
            }
            else
            {
                if (_isActive)
                {
                    ClosePopup();
                }
            }
        }

        private bool ActivationShouldBeBlocked()
        {
            return GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1;
        }

        public void ToggleAutoActive(bool state)
        {
            _autoActivate = state;
        }

        private void ShowPopup()
        {
            _isActive = true;
            _visualElements.SetActive(true);
            _loadingSpinnerController.StartLoading();
        }

        public void ForceShowPopup()
        {
            ShowPopup();
            // ShowPopup has already set _isActive, so once forcing ends, Update treats the popup
            // as open.
            _isForcing = true;
        }

        private void ClosePopup()
        {
            _isActive = false;
            _loadingSpinnerController.StopLoading();
            _visualElements.SetActive(false);

            // Each close asks the AdManager, when one exists, to load an interstitial.
            if (GenericManager<AdManager>.Instance != null)
            {
                GenericManager<AdManager>.Instance.ForceLoadInterstitial();
            }

        }

        public void PausePopup(bool value)
        {
            // Pausing affects only an active popup, and _isActive stays true so that unpausing
            // restores it.
            if (_isActive)
            {
                if (value)
                {
                    _loadingSpinnerController.StopLoading();
                    _visualElements.SetActive(false);
                }
                else
                {
                    _visualElements.SetActive(true);
                    _loadingSpinnerController.StartLoading();
                }
            }
        }

        public void ForceClosePopup()
        {
            _isForcing = false;
            ClosePopup();
        }

        private void OnDisable()
        {
            _visualElements.SetActive(false);
        }
    }
}
