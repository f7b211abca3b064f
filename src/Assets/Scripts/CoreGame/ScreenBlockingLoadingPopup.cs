/*
 * Shows a screen-blocking overlay with translated text and a spinner around server calls such as
 * the balance fetch. ClosePopup first asks AdManager to force-load an interstitial, then stops the
 * spinner and hides the overlay.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class ScreenBlockingLoadingPopup : MonoBehaviour
    {
        [SerializeField] private GameObject _visualElements;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private LoadingSpinnerController _loadingSpinnerController;

        public void ShowPopup(LocalizationKey localizationKey)
        {
            TranslationService.Instance.Set(_text, localizationKey);
            _visualElements.SetActive(true);
            _loadingSpinnerController.StartLoading();
        }

        public void ClosePopup()
        {
            AdManager.Instance.ForceLoadInterstitial();
            _loadingSpinnerController.StopLoading();
            _visualElements.SetActive(false);
        }

        private void OnDisable()
        {
            // Hides the visuals when disabled, so the overlay does not reappear if the object is
            // re-enabled.
            _visualElements.SetActive(false);
        }
    }
}
