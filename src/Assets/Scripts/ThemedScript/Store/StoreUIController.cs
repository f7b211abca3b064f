/*
 * Drives the store screen. On enable it subscribes to ProductManager and PlayFab events and wires
 * the purchase buttons of product, bundle and timed-offer controllers. It then fills
 * hard-currency, soft-currency and chest products and calls RefreshUI. OnDisable removes the same
 * subscriptions and asks PlayFab for an inventory update. RefreshUI routes each StoreProduct to a
 * bundle or product controller found by id. Real-money purchases go through
 * ProductManager.Purchase. The timed offer is paid in gold through a confirmation popup, whose
 * success callback uses the id cached on click.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class StoreUIController : MonoBehaviour
    {
        #region References
        
        [SerializeField]
        private StoreManager _storeManager;

        /// <summary>
        /// Searched by ProductId in TryGetBundleUIController. If two controllers share an id, the
        /// first in the list wins.
        /// </summary>
        [SerializeField]
        private List<BundleUIController> _bundleUiControllers;

        /// <summary>
        /// Searched by ProductId in TryGetProductUIController, where the first match wins.
        /// </summary>
        [SerializeField]
        private List<ProductUIController> _productUiControllers; 
        [SerializeField]
        private List<HardCurrencyStoreProduct> _hardCurrencyPurchasableProducts; 

        [SerializeField]
        private List<SoftCurrencyStoreProduct> _softCurrencyPurchasableProducts; 
        
        
        [SerializeField]
        private List<HardCurrencyChestProduct> _HardCurrencyChestProducts; 

        [SerializeField]
        private List<StoreEventCategory> _storeEventCategories;
        
        
        [SerializeField]
        private SoftCurrencyProductUIController _timedSoftCurrencyProductOffer;

        [SerializeField]
        private Sprite _softCurrencyOfferPurchasedSprite;
        
        [SerializeField]
        private GameObject _bannerRemoveAds;

        [SerializeField]
        private GameObject _restorePurchasesButton;

        [SerializeField]
        private GameObject _storeItemGroupEvents;

        [SerializeField]
        private GameObject _StoreItemGroupBundles;
        #endregion

        /// <summary>
        /// Both caches map a product id to its controller after the first successful lookup. Misses
        /// are not cached, so an unknown id rescans the list on every refresh.
        /// </summary>
        private Dictionary<string, ProductUIController> _productUiControllerCache = new Dictionary<string, ProductUIController>();
        private Dictionary<string, BundleUIController> _bundleUiControllerCache = new Dictionary<string,BundleUIController>();
        
        /// <summary>
        /// Passed as productType to the payment confirmation popup for the timed soft-currency
        /// offer.
        /// </summary>
        public const string SoftCurrencyOfferSource = "SoftCurrencyOffer";
        
        
        /// <summary>
        /// Store product id of soft currency product being purchased
        /// </summary>
        private SoftCurrencyProduct _softCurrencyProductId;
        

        #region Lifecycle

        /// <summary>
        /// Every subscription and listener added here has a matching removal in OnDisable. Adding
        /// one here without removing it there would make handlers stack up each time the store
        /// reopens.
        /// </summary>
        private void OnEnable()
        {
            #region Event Subscriptions
            
            PlayFabManager.OnInventoryUpdated += OnInventoryFetched;
            
            GenericManager<ProductManager>.Instance.OnTimedBundleExpired += OnBundleExpired;
            GenericManager<ProductManager>.Instance.OnProductPurchased += OnPurchase;
            GenericManager<ProductManager>.Instance.OnStoreInitialized += RefreshUI;
            GenericManager<ProductManager>.Instance.OnSoftCurrencyOfferRemainingTimeChanged += UpdateSoftCurrencyOfferTime;
            GenericManager<ProductManager>.Instance.OnSoftCurrencyOfferStarted += UpdateSoftCurrencyOfferInfo;

            _timedSoftCurrencyProductOffer.PurchaseButtonClicked.AddListener(OnSoftCurrencyProductPurchaseClicked);
            
            // Opening the store marks the current timed offer as seen.
            GenericManager<ProductManager>.Instance.StoreData.CurrentSoftCurrencyOfferHasBeenSeen = true;
            // Draws the current offer at once instead of waiting for the next
            // OnSoftCurrencyOfferStarted event.
            UpdateSoftCurrencyOfferInfo(GenericManager<ProductManager>.Instance.CurrentSoftCurrencyProductOffer);
            
            foreach (ProductUIController productUiController in _productUiControllers)
            {
                productUiController.PurchaseButtonClicked.AddListener(OnIAPPurchaseClicked);
            }

            foreach (BundleUIController bundleUiController in _bundleUiControllers)
            {
                bundleUiController.PurchaseButtonClicked.AddListener(OnIAPPurchaseClicked);
               // Bundles start hidden and only RefreshBundle shows them again. If RefreshUI
               // returns early (store not initialized or no server connection), they stay hidden.
               bundleUiController.Show(false);
            }

            #endregion
            
            RefreshUI();
            RefreshHardCurrencyProducts();
            RefreshSoftCurrencyProducts();
            RefreshChestProducts();
        }

        /// <summary>
        /// Passed as a callback to hard-currency products and bundle controllers, so a change on
        /// their side re-runs the full refresh.
        /// </summary>
        public void RefreshInventory()
        {
            RefreshUI();
            RefreshHardCurrencyProducts();
            RefreshSoftCurrencyProducts();
            RefreshChestProducts();
        }
        
        /// <summary>
        /// An inventory update refreshes only the UI and the hard-currency products. Soft-currency
        /// and chest products are left as they are.
        /// </summary>
        public void OnInventoryFetched(IReadOnlyList<ItemInstance> inventoryResults)
        {
            RefreshUI();
            RefreshHardCurrencyProducts();
        }

        public void RefreshHardCurrencyProducts()
        {
            foreach (var storeProduct in _hardCurrencyPurchasableProducts)
            {
                if (storeProduct != null)
                {
                    // Each product gets its own try block, so one that fails to initialize is
                    // logged and the rest still load.
                    try
                    {
                        HardCurrencyProductInfo productInfo = GenericManager<ProductManager>.Instance.PurchaseHandler.GetHCPurchasableProductInfo(storeProduct.HCPurchasableProduct);

                        bool hasPurchased = false;
                        string priceString = "";
                        // Only products tied to a unique IAP product get an id and a purchased
                        // flag. Here priceString holds that IAP product id and is used to ask
                        // whether it was bought. Otherwise it stays empty and hasPurchased stays
                        // false.
                        if (productInfo.UniqueIAPProduct != IAPProduct.None)
                        {
                            priceString = GenericManager<ProductManager>.Instance.PurchaseHandler.GetIAPProductId(productInfo.UniqueIAPProduct);
                            hasPurchased = GenericManager<ProductManager>.Instance.HasPurchasedItem(priceString);
                        }

                        storeProduct.Initialize(productInfo, hasPurchased, priceString, RefreshInventory);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Could not initialize Hard Currency product {storeProduct.HCPurchasableProduct}:" + e.ToString());
                    }
                }
            }
        }

        private void RefreshChestProducts()
        {
            foreach (var chestProduct in _HardCurrencyChestProducts)
            {
                if (chestProduct != null)
                {
                    try
                    {
                        ChestProductInfo chestProductInfo = GenericManager<ProductManager>.Instance.PurchaseHandler.GetChestStoreProductInfo(chestProduct.ChestProduct);
                        // A chest with no product info is hidden rather than left showing stale
                        // data.
                        if (chestProductInfo != null)
                        {
                            chestProduct.Initialize(chestProductInfo);
                            chestProduct.gameObject.SetActive(true);
                        }
                        else
                        {
                            chestProduct.gameObject.SetActive(false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Could not initialize Hard Currency product {chestProduct.ChestProduct}:" + e.ToString());
                    }
                }
            }
        }

        private void RefreshSoftCurrencyProducts()
        {
            foreach (var storeProduct in _softCurrencyPurchasableProducts)
            {
                // Null entries are logged and skipped. In the hard-currency and chest lists, nulls
                // are skipped silently.
                if (storeProduct == null)
                {
                    Debug.LogError($"Store soft currency products contains a null");
                    continue;
                }
                try
                {
                    SoftCurrencyProductInfo productInfo = GenericManager<ProductManager>.Instance.PurchaseHandler.GetSCPurchasableProductInfo(storeProduct.SoftCurrencyProduct);
                    storeProduct.Initialize(productInfo);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Could not initialize Soft Currency product {storeProduct.SoftCurrencyProduct}:" + e.ToString());
                }
            }
        }

        private void UpdateStoreProducts()
        {
            
            // Without the bundle group this returns before the loop, so neither bundles nor
            // regular products get refreshed.
            if (_StoreItemGroupBundles == null)
            {
                return;
            }
            bool storeHasBundle = false;
            
            // Hidden first and shown again at the end only if at least one bundle without an event
            // id was shown.
            _StoreItemGroupBundles.SetActive(false);
            
            foreach (StoreProduct storeProduct in GenericManager<ProductManager>.Instance.StoreData.StoreProducts)
            {
                if (storeProduct == null)
                {
                    continue;
                }
                
                var storeProductId = storeProduct.GetStoreSpecificId(GetCurrentStoreType());
                // May be null when the store has no matching available product. IsPurchasable
                // treats null as not purchasable.
                UnityEngine.Purchasing.Product product = GenericManager<ProductManager>.Instance.GetAvailableProduct(storeProductId);
                string localizedProductName = GenericManager<TranslationService>.Instance.Get(storeProduct.GetNameLocalizationKey());
                
                if (storeProduct.IsBundle)
                {
                    // A shown bundle that has an event id does not make the bundle group visible.
                    if (RefreshBundle(storeProduct, product, localizedProductName) && !storeProduct.HasEventId)
                    {
                        storeHasBundle = true;
                    } 
                } else 
                { RefreshProduct(storeProduct, product, localizedProductName); }
            }
            
            _StoreItemGroupBundles.SetActive(storeHasBundle);

        }

        private void UpdateEventCategories()
        {
            bool hasActiveCategories = false;
            
            _storeItemGroupEvents.SetActive(false);

            foreach (StoreEventCategory storeEventCategory in _storeEventCategories) 
            {
                // Cleared on every pass, so a category that ends up hidden does not keep a bundle
                // id from an earlier refresh.
                storeEventCategory.SetBundleID("");
                var gameEvent = GenericManager<EventManager>.Instance.GetEventDataOrDefault(storeEventCategory.EventID);
                
                // A category is shown only when its event exists and EventManager says it should
                // be shown.
                bool showStoreCategory = gameEvent != null && GenericManager<EventManager>.Instance.ShouldShowStoreEventCategory(gameEvent);
                
                if (showStoreCategory) {
                    storeEventCategory.SetBundleID(gameEvent.StaticProductID); 
                    hasActiveCategories = true;
                }
                
                Debug.Log($"Show category? {storeEventCategory.EventID} : {showStoreCategory}");
                storeEventCategory.Show(showStoreCategory);
            }
            
            // The events group is visible only if at least one category was shown.
            _storeItemGroupEvents.SetActive(hasActiveCategories);
        }
        /// <summary>
        /// In the purchased state no price is set and the purchased sprite replaces the product's
        /// own. The product reference is set in both states.
        /// </summary>
        private void UpdateSoftCurrencyOfferInfo(SoftCurrencyProductOffer product)
        {
            if (product.HasBeenPurchased)
            {
                _timedSoftCurrencyProductOffer.SetPurchased(true);
                _timedSoftCurrencyProductOffer.SetSprite(_softCurrencyOfferPurchasedSprite);
                _timedSoftCurrencyProductOffer.SetOfferTitle(LocalizationKey.StoreLimitedOffer);
            }
            else
            {
                _timedSoftCurrencyProductOffer.SetPrice(product.SoftCurrencyCost);
                _timedSoftCurrencyProductOffer.SetSprite(product.Sprite);
                _timedSoftCurrencyProductOffer.SetOfferTitle(LocalizationKey.StoreLimitedOffer);
                _timedSoftCurrencyProductOffer.SetPurchased(false);
            }
            _timedSoftCurrencyProductOffer.SetProduct(product.Product);
        }
        private void UpdateSoftCurrencyOfferTime(TimeSpan time)
        {
            _timedSoftCurrencyProductOffer.SetRemainingTime(time);
        }
        /// <summary>
        /// Lookup a product UI controller by its product id
        /// </summary>
        /// <param name="productId">Product to search for</param>
        /// <param name="maybeUiController">Found UI controller</param>
        /// <returns>Returns true if UI controller was found</returns>
        private bool TryGetProductUIController(string productId, out ProductUIController maybeUiController)
        {
            // On a cache miss, the list is searched and a hit is stored for later lookups.
            if (!_productUiControllerCache.TryGetValue(productId, out maybeUiController))
            {
                maybeUiController = _productUiControllers.FirstOrDefault(puc => puc.ProductId == productId);

                if (maybeUiController == null)
                {
                    return false;
                }

                _productUiControllerCache[productId] = maybeUiController;
            }

            return true;
        }
        private void OnSoftCurrencyProductPurchaseClicked(SoftCurrencyProduct productId)
        {
            // Kept in a field because the success callback takes no arguments.
            _softCurrencyProductId = productId; // cache product id to use it on success callback
            
            var product = GenericManager<ProductManager>.Instance.CurrentSoftCurrencyProductOffer;
                
            // Gold is checked against the cost of the current offer from ProductManager. The
            // clicked id is used only to look up the display name.
            if (GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Gold, product.SoftCurrencyCost))
            {
                
                
                SoftCurrencyProductMapping mapping =
                    GenericManager<ProductManager>.Instance.PurchaseHandler.GetSoftCurrencyOfferProduct(productId);
                
                string localizedName = GenericManager<TranslationService>.Instance.Get(mapping.NameLocalizationKey);

                string message = string.Format(
                    GenericManager<TranslationService>.Instance.Get(LocalizationKey.ConfirmPurchaseDescription),
                    localizedName);
                
                // No failure callback is passed, so a failed payment leaves the offer UI
                // unchanged.
                PopupManager.Instance.PaymentConfirmationPopup.Show(
                    hcCost: 0,
                    scCost: -product.SoftCurrencyCost, // negative numbers decrement the amount
                    srCost: 0,
                    onPurchaseSuccess: OnOnSoftCurrencyProductPurchaseSuccess,
                    onPurchaseFailure: null,
                    productType: SoftCurrencyOfferSource,
                    confirmText: message,
                    inventoryItemId: "");
            }
            else
            {
                PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NotEnoughCurrency, 2.5f);
            }
        }

        /// <summary>
        /// Reports the purchase to ProductManager, then shows the same purchased look as
        /// UpdateSoftCurrencyOfferInfo. Unlike that method, it does not reset the product
        /// reference.
        /// </summary>
        private void OnOnSoftCurrencyProductPurchaseSuccess()
        {
            GenericManager<ProductManager>.Instance.OnSoftCurrencyProductPurchased(_softCurrencyProductId);
            _timedSoftCurrencyProductOffer.SetPurchased(true);
            _timedSoftCurrencyProductOffer.SetSprite(_softCurrencyOfferPurchasedSprite);
            _timedSoftCurrencyProductOffer.SetOfferTitle(LocalizationKey.StoreLimitedOffer);
        }

        private void OnIAPPurchaseClicked(string productId)
        {
            // The checks run in order: no server connection shows an error popup, then a purchase
            // already in progress is ignored with a warning. Only after both does the product
            // lookup happen.
            if (!PlayFabManager.HasServerConnection)
            {
                PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection, 2.5f);
                return;
            }

            if (GenericManager<ProductManager>.Instance.UserInitiatedPurchaseInProgress)
            {
                Debug.LogWarning("User clicked purchase button while another purchase process is still in progress.");
                return;
            }
            
            // An id the purchase handler doesn't know is logged as an error and nothing is bought.
            StoreProduct storeProduct = GenericManager<ProductManager>.Instance.PurchaseHandler.GetStoreProductByIdOrDefault(productId);
            if (storeProduct != null)
            {
                GenericManager<ProductManager>.Instance.Purchase(storeProduct);
                return;
            }
            
            Debug.LogError("Unable to find product by id " + productId + " - You should configure it correctly to purchase handler");
        }

        /// <summary>
        /// Any completed purchase triggers a full RefreshUI, whatever the id.
        /// </summary>
        private void OnPurchase(string id)
        {
            
            RefreshUI();
        }

        private void OnDisable()
        {
            PlayFabManager.OnInventoryUpdated -= OnInventoryFetched;
            GenericManager<ProductManager>.Instance.OnProductPurchased -= OnPurchase;
            GenericManager<ProductManager>.Instance.OnTimedBundleExpired -= OnBundleExpired;
            GenericManager<ProductManager>.Instance.OnStoreInitialized -= RefreshUI;
            GenericManager<ProductManager>.Instance.OnSoftCurrencyOfferRemainingTimeChanged -= UpdateSoftCurrencyOfferTime;
            GenericManager<ProductManager>.Instance.OnSoftCurrencyOfferStarted -= UpdateSoftCurrencyOfferInfo;
            _timedSoftCurrencyProductOffer.PurchaseButtonClicked.RemoveListener(OnSoftCurrencyProductPurchaseClicked);
            
            foreach (ProductUIController productUIController in _productUiControllers)
            {
                productUIController.PurchaseButtonClicked.RemoveListener(OnIAPPurchaseClicked);
            }

            foreach (BundleUIController bundleUiController in _bundleUiControllers)
            {
                bundleUiController.PurchaseButtonClicked.RemoveListener(OnIAPPurchaseClicked);
            }
            
            // Closing the store asks PlayFabManager for an inventory update, passing null as the
            // argument.
            GenericManager<PlayFabManager>.Instance.UpdateInventoryFromPlayfab(null);
        }

        /// <summary>
        /// Acts only if a controller exists for the expired bundle. It hides that controller, then
        /// refreshes so the bundle group's visibility is recomputed.
        /// </summary>
        private void OnBundleExpired(TimedBundleInfo timedBundle)
        {
            BundleUIController bundleConroller;
            if (TryGetBundleUIController(timedBundle.BundleId, out bundleConroller))
            {
                bundleConroller.Show(false);
                RefreshUI();
            }
        }
       
        #endregion
        #region Helpers

        private StoreType GetCurrentStoreType() { return GenericManager<ProductManager>.Instance.PurchaseHandler.GetCurrentStoreType(); }

        /// <summary>
        /// For example, a consumable is always purchasable. A non-consumable with a receipt is not,
        /// so it gets the Owned label.
        /// </summary>
        private bool IsPurchasable(UnityEngine.Purchasing.Product product)
        {
            return product != null && (product.definition.type == ProductType.Consumable || !product.hasReceipt);
        }
        
        /// <summary>
        /// Returns true only when the bundle ends up shown. It is rejected, and stays hidden from
        /// the Show(false) below, if inactive, expired, already purchased, or refused by the show
        /// rules. A missing controller is only logged.
        /// </summary>
        private bool RefreshBundle(StoreProduct storeProduct, UnityEngine.Purchasing.Product product, string localizedProductName)
        {
            BundleUIController bundleController;
            if (!TryGetBundleUIController(storeProduct.GetId(), out bundleController))
            {
                Debug.LogWarning("Couldn't find product : " + storeProduct.GetId());
                return false;
            }

            bundleController.Show(false);
            
            if (!storeProduct.IsActive)
            {
                Debug.Log("Not Showing bundle because it's not active : " + storeProduct.GetId());
                return false;
            }
            
            
            if (GenericManager<ProductManager>.Instance.StoreData.ProductHasExpired(storeProduct))
            {
                Debug.Log("Not Showing bundle because it's expired : " + storeProduct.GetId());
                return false;
            }

            if (GenericManager<ProductManager>.Instance.HasBeenPurchased(storeProduct))
            {
                Debug.Log("Not Showing bundle because it's already purchased : " + storeProduct.GetId());
                return false;
            }
            
            // Bundles without an event id follow ProductManager.ShouldShowBundle. Event bundles
            // need both the level limit and the match limit reached.
            if (!storeProduct.HasEventId) {
                if (!GenericManager<ProductManager>.Instance.ShouldShowBundle(storeProduct)) { return false; }
            } else {
                if (!storeProduct.IsLevelLimitReachedForOffer()) { return false; }
                if (!storeProduct.IsMatchLimitReachedForOffer()) { return false; }

                // Written each time an event bundle passes these checks, so every refresh that
                // shows it updates the time.
                GenericManager<PlayerManager>.Instance.PlayerData.LastTimeShowedEventPopup = TimeManager.GetCurrentTime();
            }
            

            bool isPurchasable = IsPurchasable(product);
            // An initialized controller only has its purchasable state updated. The button label
            // is chosen once, on first initialization.
            if (bundleController.IsInitialized)
            {
                bundleController.SetPurchasable(isPurchasable);
            }
            else
            {
                // The label is the purchase text for free bundles, the store's localized price
                // when purchasable, and Owned otherwise. A null product is never read here,
                // because it makes isPurchasable false.
                string buttonLabel = storeProduct.FreePurchase 
                    ? GenericManager<TranslationService>.Instance.Get(LocalizationKey.StoreBundlePurchase) 
                    : (isPurchasable
                        ? product.metadata.localizedPriceString
                        : GenericManager<TranslationService>.Instance.Get(nameof(LocalizationKey.Owned)));

                bundleController.Initialize(storeProduct, GetCurrentStoreType(), buttonLabel, isPurchasable, RefreshInventory);
            }
            bundleController.Show(true);

            return true;
        }

        /// <summary>
        /// Unlike bundles, regular products are initialized on every refresh. They show the price
        /// when purchasable and Owned otherwise.
        /// </summary>
        private void RefreshProduct(StoreProduct storeProduct, UnityEngine.Purchasing.Product product, string localizedProductName)
        {
            ProductUIController productController;
            if (!TryGetProductUIController(storeProduct.GetId(), out productController))
            {
                Debug.LogWarning("Couldn't find product " + storeProduct.GetId());
                return;
            }

            bool isPurchasable = IsPurchasable(product);
            var itemCount = storeProduct.GetItemCount(GetCurrentStoreType());
            productController.Initialize(localizedProductName,
                isPurchasable
                    ? product.metadata.localizedPriceString
                    : GenericManager<TranslationService>.Instance.Get(LocalizationKey.Owned.ToString()), itemCount,
                isPurchasable);
        }

        public void RefreshUI()
        {
            if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases ||
                !FeatureManager.Instance.IsInterstitialEnabled()) {
                _bannerRemoveAds.SetActive(false);
            }
            _bannerRemoveAds.SetActive(false);

            // Until ProductManager is initialized and the server is reachable, categories and
            // products are not rebuilt. The OnStoreInitialized subscription calls this again
            // later.
            if (!GenericManager<ProductManager>.Instance.Initialized || !PlayFabManager.HasServerConnection)
            {
                return;
            }
            
            // Event categories are updated before products, and each of the two sets its own
            // group's visibility.
            UpdateEventCategories();
            UpdateStoreProducts();
        }

        /// <summary>
        /// Lookup a bundle UI controller by its product id
        /// </summary>
        /// <param name="productId">Product to search for</param>
        /// <param name="maybeUiController">Found UI controller</param>
        /// <returns>Returns true if UI controller was found</returns>
        private bool TryGetBundleUIController(string productId, out BundleUIController maybeUiController)
        {
            // Same cached lookup as TryGetProductUIController, using the bundle list and cache.
            if (!_bundleUiControllerCache.TryGetValue(productId, out maybeUiController))
            {
                maybeUiController = _bundleUiControllers.FirstOrDefault(puc => puc.ProductId == productId);

                if (maybeUiController == null)
                {
                    return false;
                }

                _bundleUiControllerCache[productId] = maybeUiController;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Leaving the store is handed to StoreManager.
        /// </summary>
        public void BackToKingdom()
        {
            _storeManager.BackToKingdom();
        }
    }
}
