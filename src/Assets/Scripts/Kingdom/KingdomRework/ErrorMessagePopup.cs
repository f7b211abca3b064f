/*
 * Shows a message for a limited time and hides it when a countdown coroutine runs out; a second
 * ShowPopup while the message is visible only resets the countdown.
 */
namespace SiegeCastles
{
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityUtilities;

    public class ErrorMessagePopup : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _displayMessage = null;

        private float _timer = 0f;

        private IEnumerator CloseMessageAfterGivenTime()
        {
            while (_timer > 0f)
            {
                yield return null;

                _timer -= Time.deltaTime;
            }

            ClosePopup();
        }

        public void ShowPopup(LocalizationKey localizationKey, float duration = 2.5f)
        {
            // The object must be active before StartCoroutine, which fails on inactive objects.
            gameObject.SetActive(true);

            GenericManager<TranslationService>.Instance.Set(_displayMessage, localizationKey);

            // A running countdown is only extended, so one coroutine at a time closes the popup.
            if (this._timer <= 0f)
            {
                // Set before starting because the coroutine checks the timer immediately and would
                // otherwise close the popup at once.
                _timer = duration;
                StartCoroutine(CloseMessageAfterGivenTime());
            }

            _timer = duration;
        }

        public void ShowPopup(string message, float duration = 2.5f)
        {
            gameObject.SetActive(true);

            _displayMessage.text = message;

            if (_timer <= 0f)
            {
                _timer = duration;
                StartCoroutine(CloseMessageAfterGivenTime());
            }

            _timer = duration;
        }

        private void ClosePopup()
        {
            _displayMessage.text = string.Empty;
            gameObject.SetActive(false);
        }

        public void ForceClosePopup()
        {
            ClosePopup();
        }

        private void OnDisable()
        {
            // Deactivation stops the coroutine, so the timer is zeroed to let the next ShowPopup
            // start a new one.
            _timer = 0f;
            _displayMessage.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
}
