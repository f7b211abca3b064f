/*
 * Drives a chest-offer store panel with two states kept in the saved store data. While
 * ChestOfferStartTime is default, the panel shows the ad counter and enables the purchase button
 * only once the offer reports collected. After a purchase, it hides the button and shows a
 * countdown. Initialize loads the product info for the saved offer index into the child product
 * view. Reffresh runs on Awake and every Update and redraws only when the viewed-ad count changes
 * or the countdown ends; at that point it clears the start time to reopen the offer.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{    
    public class ChestOfferProductUIController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _adsTitle;
        [SerializeField] private TextMeshProUGUI _adsLimit;
        [SerializeField] private Button _purchaseButton;
        
        [SerializeField] private HardCurrencyChestProduct _hardCurrencyChestProduct;
        private ChestProductInfo _productInfo;

        /// <summary>
        /// Last ad count drawn by SetAds; Reffresh compares it with the saved value so the labels
        /// are rebuilt only when that value changes.
        /// </summary>
        private int _viewedAds;
        
        void Awake()
        {
            Reffresh();
        }

        void OnEnable()
        {
            Initialize();
        }
        
        void Update()
        {
            Reffresh();
        }
        
        public void Initialize()
        {
            Initialize(GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentChestOfferProduct);
        }

        public void Initialize(int index)
        {
            _productInfo = GenericManager<ProductManager>.Instance.PurchaseHandler.GetChestOfferProductInfo(index);
            // The child product view receives the product and its info before SetAds redraws the
            // ad labels and button.
            _hardCurrencyChestProduct.ChestProduct = _productInfo.Product;
            _hardCurrencyChestProduct.Initialize(_productInfo);
            SetAds();
        }
        
        private void SetAds()
        {
            // A default start time means no post-purchase countdown is running.
            if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferStartTime == default)
            {
                _purchaseButton.gameObject.SetActive(true);
               
                _viewedAds = GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferViewedAds;

                _adsTitle.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.StoreChestOfferTitleLimit);
                // Shows the viewed ads against the configured ads-per-offer limit, for example
                // 2/5.
                _adsLimit.text = $"{_viewedAds}/{Constants.Reference.AdsPerChestOffer}";
               
                if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferHasCollected())
                {
                    _purchaseButton.interactable = true;
                }
                else
                {
                    _purchaseButton.interactable = false;
                }
            }
            else
            {
                _adsTitle.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.StoreLimitedOffer);
                _purchaseButton.gameObject.SetActive(false);
            }
        }

        private void Reffresh()
        {
            if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferStartTime == default)
            {
                if (_viewedAds != GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferViewedAds)
                {
                    SetAds();
                }
            }
            else
            {
                var time = GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferRemainingTime();

                if (time > TimeSpan.Zero)
                {
                    _adsLimit.text = Utility.GetPrettyTime(time);
                }
                else
                {
                    // Once the remaining time is zero or less, the start time is reset and SetAds
                    // immediately returns the panel to the ad-counting state.
                    GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferStartTime = default;
                    SetAds();
                }
            }
        }

        public void Purchase()
        {
            _purchaseButton.interactable = false;      
            // The captured time becomes the countdown start. With ChestOfferStartTime now set,
            // SetAds below hides the button and Reffresh starts showing the remaining time.
            var now = TimeManager.GetCurrentTime();
            ChestViewManager.Instance.Chest.Purchase(0, _productInfo);
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferViewedAds = 0;
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferStartTime = now;
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentSoftCurrencyOfferHasBeenSeen = false;
            SetAds();
        }

        /// <summary>
        /// Picks the first product index above the saved one and wraps to 0 past the end. With
        /// three products, saved index 1 becomes 2, and saved index 2 becomes 0 because no later
        /// index exists.
        /// </summary>
        public void NextOffer()
        {
            var products = GenericManager<ProductManager>.Instance.PurchaseHandler.ChestOfferProducts;
            var current = 0;
            
            for (var i = 0; i < products.Count; i++)
            {
                if (i > GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentChestOfferProduct)
                {
                    current = i;
                    break;
                }
            }

            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.CurrentChestOfferProduct = current;
            Initialize(current);
        }
    }
}
