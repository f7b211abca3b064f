/*
 * Popup where the player types a coupon code. CheckCode sends the raw text to CouponManager, whose
 * callbacks end in Confirm. On success, Confirm passes the reward queue to the generic rewards
 * popup and starts it; on error, it shows a timed error message. The popup closes on success and
 * duplicates but stays open for invalid or unknown results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityUtilities;

namespace SiegeCastles
{
    public class RedeemCodePopup : MonoBehaviour
    {
        [Serializable] public class OnValueEntered : UnityEvent<bool> { }
        
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private OnValueEntered _onValueEntered;
        
        Queue<GenericRewardItem> rewards = new Queue<GenericRewardItem>();

        private Sprite _icon;
        private string _name;

        private void ValueEntered(string value)
        {
            // The event receives true when the field is empty, false once it holds text.
            _onValueEntered?.Invoke(string.IsNullOrEmpty(value));
        }

        private void Awake()
        {
            _inputField.onValueChanged.AddListener(ValueEntered);
        }

        private void OnDestroy()
        {
            _inputField.onValueChanged.RemoveListener(ValueEntered);
        }

        private void OnDisable()
        {
            // Clearing on disable means each opening starts with an empty field.
            _inputField.text = string.Empty;
        }

        /// <summary>
        /// _rewards is only read for Success and may be null otherwise.
        /// </summary>
        public void Confirm(RedeemResult result, Queue<GenericRewardItem> _rewards = null)
        {
            bool closePopup = true;

            switch (result)
            {
                case RedeemResult.Success:
                    GenericManager<PopupManager>.Instance.GenericRewardsPopup.SetRewards(_rewards);
                    GenericManager<PopupManager>.Instance.GenericRewardsPopup.LoadReward();
                    break;
                case RedeemResult.Invalid:
                    GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.RedeemCodeValidationInvalid, 2.5f);
                    closePopup = false;
                    break;
                case RedeemResult.Duplicate:
                    GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.RedeemCodeValidationDuplicate, 2.5f);
                    break;
                default:
                    GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.RedeemCodeUnknownError, 2.5f);
                    closePopup = false;
                    Debug.LogWarning($"Unhandled coupon redeem result {result}");
                    break;
            }

            // The object ends active only when closePopup was cleared.
            gameObject.SetActive(!closePopup);
        }

        private RedeemResult Validate()
        {
            return RedeemResult.Success;
        }

        public void CheckCode()
        {
            GenericManager<CouponManager>.Instance.UseRedeemCoupon(_inputField.text, this.Success, this.Failure);
        }

        private void Success(Queue<GenericRewardItem> rewards)
        {
            Confirm(RedeemResult.Success, rewards);
        }
        /// <summary>
        /// Maps the PlayFab error code name to a result; InvalidParams and any other code become
        /// None, which shows the unknown-error message and keeps the popup open. Every failure is
        /// also logged as an error.
        /// </summary>
        private void Failure(PlayFabError err)
        {
            var message = err.Error.ToString();

            switch (message)
            {
                case "CouponCodeNotFound":
                    Confirm(RedeemResult.Invalid);
                    break;
                case "CouponAlreadyRedeemed":
                    Confirm(RedeemResult.Duplicate);
                    break;
                case "InvalidParams":
                    Confirm(RedeemResult.None);
                    break;
                default:
                    Confirm(RedeemResult.None);
                    break;
            }

            Debug.LogError("Coupon error: " + message);
        }

        /// <summary>
        /// Passing false hides it, which also clears the input through OnDisable.
        /// </summary>
        public void ShowPopup(bool value = true)
        {
            gameObject.SetActive(value);
        }
    }
}
