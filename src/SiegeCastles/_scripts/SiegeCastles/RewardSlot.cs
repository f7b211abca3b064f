/*
 * Drives one reward slot on the chest screen through three visual states: locked, unlocked and
 * selected. Awake caches the slot's Button and Image, then builds the list of purchase buttons
 * from the feature manager's unlock type. Lock shows those buttons and greys the reward image.
 * Unlock and Select hide them and restore full colour. Initialize passes the purchase settings to
 * the hard-currency spending component after translating the item name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityUtilities;

using System.Collections.Generic;

namespace SiegeCastles
{
    public class RewardSlot : MonoBehaviour
    {
        public int SlotIndex;
        [SerializeField] private Image _lockImage;
        public GameObject _rewardNameText;
        public GameObject HCButton;
        public GameObject AdButton;

        private Image _rewardImage;
        /// <summary>
        /// Purchase buttons that Lock shows and Unlock and Select hide; only SetUnlockType fills
        /// it, so it stays empty until Awake runs.
        /// </summary>
        private List<GameObject> _activeButtons;

        [SerializeField] private HardCurrencySpendingComponent _hardCurrencySpendingComponent;

        private Button _button;

        public void Awake()
        {
            _button = GetComponent<Button>();
            _rewardImage = GetComponent<Image>();
            _activeButtons = new List<GameObject>();
            // Must come after the list is allocated, because SetUnlockType adds to _activeButtons;
            // a later call appends without clearing.
            SetUnlockType(GenericManager<FeatureManager>.Instance.GetChestRewardUnlockType());
        }

        public void Initialize(PaymentConfirmationPopup confirmPopup,
                               ErrorMessagePopup errorMessagePopup,
                               int cost,
                               Action onPurchaseSuccess,
                               Action<CurrencyPurchaseFailReason> onPurchaseFail,
                               string itemKey,
                               LocalizationKey itemNameKey)
        {
            // The item name key is turned into translated text here; the empty string and false
            // are always passed as fixed values.
            _hardCurrencySpendingComponent.Initialize(confirmPopup,
                                                      errorMessagePopup,
                                                      cost,
                                                      onPurchaseSuccess,
                                                      onPurchaseFail,
                                                      itemKey,
                                                      GenericManager<TranslationService>.Instance.Get(itemNameKey),
                                                      "",
                                                      false);
        }

        public void SetUnlockType(RewardUnlockType type)
        {
            switch (type)
            {
                case RewardUnlockType.Ad:
                    _activeButtons.Add(AdButton);
                    break;
                case RewardUnlockType.HC:
                    _activeButtons.Add(HCButton);
                    break;
                case RewardUnlockType.HC_OR_VIDEO:
                // Any unlisted value falls into the same branch as HC_OR_VIDEO and offers both
                // buttons.
                default:
                    _activeButtons.Add(AdButton);
                    _activeButtons.Add(HCButton);
                    break;
            }
        }

        void Update()
        {
            // Debug shortcut: on each frame the "u" key reports pressed, every enabled slot
            // instance unlocks itself.
            if (Utility.GetDebugKeyDown("u"))
            {
                this.Unlock();
            }
        }

        public void Lock()
        {
            _button.enabled = false;
            _lockImage.enabled = true;
            // A half-intensity grey tint marks the reward as locked; Unlock and Select set it back
            // to white.
            _rewardImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            foreach (GameObject button in _activeButtons)
            {
                button.SetActive(true);
            }
        }

        public void Unlock()
        {
            _button.enabled = true;
            _lockImage.enabled = false;
            _rewardImage.color = new Color(1, 1, 1, 1);
            _rewardNameText.SetActive(true);
            foreach (GameObject button in _activeButtons)
            {
                button.SetActive(false);
            }
        }

        public void Select()
        {
            // Unlike Unlock, the Button component stays disabled, so a reward that has already
            // been chosen gets no further clicks.
            _button.enabled = false;
            _lockImage.enabled = false;
            _rewardImage.color = new Color(1, 1, 1, 1);
            _rewardNameText.SetActive(true);
            foreach (GameObject button in _activeButtons)
            {
                button.SetActive(false);
            }
        }
    }
}
