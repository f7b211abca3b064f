/*
 * Shows a translated account-linking prompt that names a platform, then hides itself and reports
 * the player's choice through a stored callback. Until Show runs, the three button handlers only
 * hide the popup.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class SocialLoginOptionPopup : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private TextMeshProUGUI _platformText;

        /// <summary>
        /// Null until Show is first called, and replaced by each later call.
        /// </summary>
        private System.Action<SocialLoginConfirmationOption>  _callBack;


        public void OverrideLinking()
        {
            // Hiding before invoking lets the callback call Show again and keep the popup visible.
            gameObject.SetActive(false);
            _callBack?.Invoke(SocialLoginConfirmationOption.UseLocal);

        }

        public void Decline()
        {
            gameObject.SetActive(false);
            _callBack?.Invoke(SocialLoginConfirmationOption.Decline);

        }

        public void UseExistingAccount()
        {
            gameObject.SetActive(false);
            _callBack?.Invoke(SocialLoginConfirmationOption.UseExistingAccount);
        }

        public void Show(LocalizationKey linkedAccountKey, System.Action<SocialLoginConfirmationOption> callback)
        {
            var platformName = GenericManager<TranslationService>.Instance.Get(linkedAccountKey);
            // The translated template receives the platform name as its first format argument.
            _text.text = string.Format(
                GenericManager<TranslationService>.Instance.Get(LocalizationKey.PlayerAccountOverrideLinking),
                platformName);
            _platformText.text = platformName;
            _callBack = callback;
            gameObject.SetActive(true);

        }
    }
}
