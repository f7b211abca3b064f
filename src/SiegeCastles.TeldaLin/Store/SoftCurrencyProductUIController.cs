/*
 * Displays one soft-currency store offer. Callers push in the price, product, remaining time,
 * title, sprite and purchase state, and a click raises PurchaseButtonClicked with the stored
 * product for listeners to handle. The price label takes one of two colors depending on whether
 * the player has enough gold, and Update re-tests this only when the player's gold differs from
 * the cached value. A flag in the saved store data controls the ad re-roll button, and purchasing,
 * re-rolling and DisableReroll all clear it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;
using Color = UnityEngine.Color;

// ReSharper disable once CheckNamespace
namespace SiegeCastles
{
    [Serializable]
    public class SoftCurrencyPurchaseButtonClicked : UnityEngine.Events.UnityEvent<SoftCurrencyProduct>{}

    public class SoftCurrencyProductUIController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _productPrice;
        [SerializeField] private TextMeshProUGUI _remainingTime;
        [SerializeField] private TextMeshProUGUI _offerTitle;
        
        private SoftCurrencyProduct _product;

        [SerializeField] private Image Image;
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private Button _reRollWithAdButton;

        [SerializeField] private Color _notEnoughSoftCurrencyColor;
        [SerializeField] private Color _enoughSoftCurrencyColor;
        
        [SerializeField]
        private SoftCurrencyPurchaseButtonClicked PurchaseButtonClickedField = new SoftCurrencyPurchaseButtonClicked();
        public SoftCurrencyPurchaseButtonClicked PurchaseButtonClicked => PurchaseButtonClickedField;
        
        /// <summary>
        /// A price of zero means no price has been set yet, and Update then skips the color check;
        /// _gold caches the gold amount seen at the last check.
        /// </summary>
        private int _price;
        private int _gold;

        public Button ReRollWithAdButton
        {
            get => _reRollWithAdButton;
            set => _reRollWithAdButton = value;
        }

        void Update()
        {
            // With price 50, gold dropping from 60 to 40 no longer matches the cache, so the label
            // is re-tested and switches to the not-enough color.
            if (_price != 0 && GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold != _gold)
            {
                _productPrice.color = GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Gold, _price) ? _enoughSoftCurrencyColor : _notEnoughSoftCurrencyColor;
                _gold = GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold;
            }
        }

        /// <summary>
        /// Clearing both values stops Update's color checks until SetPrice runs again after the
        /// object is re-enabled.
        /// </summary>
        void OnDisable()
        {
            _price = 0;
            _gold = 0;
        }
        
        public void SetPrice(int price)
        {
            _price = price;
            _productPrice.color = GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Gold, _price) ? _enoughSoftCurrencyColor : _notEnoughSoftCurrencyColor;
            _gold = GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold;
            _productPrice.text = $"{price}<sprite=30>";
        }

        public void SetProduct(SoftCurrencyProduct softCurrencyProduct)
        {
            _product = softCurrencyProduct;
        }

        public void SetRemainingTime(TimeSpan remainingTime)
        {
            _remainingTime.text = Utility.GetPrettyTime(remainingTime);
        }
        public void SetOfferTitle(LocalizationKey localizationKey)
        {
            GenericManager<TranslationService>.Instance.Set(_offerTitle, localizationKey);
        }

        public void SetPurchasable(bool purchasable)
        {
            _purchaseButton.interactable = purchasable;
        }

        /// <summary>
        /// A purchased offer also loses its re-roll, both on screen and in the saved flag, so
        /// re-enabling the panel keeps the button hidden.
        /// </summary>
        public void SetPurchased(bool purchased)
        {
            _purchaseButton.gameObject.SetActive(!purchased);

            if (purchased)
            {
                ReRollWithAdButton.gameObject.SetActive(false);
                GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentSoftCurrencyOfferReRollAvailable = false;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            Image.sprite = sprite;
        }

        /// <summary>
        /// Only hides the button when the saved flag is false; it never activates the button.
        /// </summary>
        private void OnEnable()
        {
            if (!GenericManager<SaveLoadManager>.Instance.CurrentStoreData
                .CurrentSoftCurrencyOfferReRollAvailable)
            {
                ReRollWithAdButton.gameObject.SetActive(false);
            }
        }

        public void OnButtonClicked()
        {
            PurchaseButtonClickedField.Invoke(_product);
        }

        /// <summary>
        /// Re-rolling happens at most once per set flag, because the flag is cleared right after
        /// ProductManager rolls the new offer.
        /// </summary>
        public void RollNewSoftCurrencyOffer()
        {
            if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentSoftCurrencyOfferReRollAvailable)
            {
                GenericManager<ProductManager>.Instance.RollNewSoftCurrencyOffer();
                GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentSoftCurrencyOfferReRollAvailable = false;
                ReRollWithAdButton.gameObject.SetActive(false);
            }
        }
        public void DisableReroll()
        {            
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentSoftCurrencyOfferReRollAvailable = false;
            ReRollWithAdButton.gameObject.SetActive(false);
        }
    }
}
