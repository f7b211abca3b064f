/*
 * Runs the game's in-app purchasing on top of Unity IAP, Apprien pricing and PlayFab. Initialize
 * turns the saved StoreData products into an Apprien product list and Unity IAP catalog, then
 * starts UnityPurchasing with this object as listener. Purchase starts a transaction, and
 * ProcessPurchase checks the receipt locally and, unless skipped, with PlayFab. ConfirmPurchase or
 * RestorePurchase then raise OnProductPurchased, which OnPurchase (subscribed in Awake) handles by
 * granting the contents and saving. Update rotates the soft-currency offer every frame and
 * refreshes timed bundle states at most once per second, both only after save migrations finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Apprien;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using UnityUtilities;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    /// <summary>
    /// Implements IStoreListener, so Unity IAP calls OnInitialized, OnInitializeFailed,
    /// ProcessPurchase and OnPurchaseFailed on this instance once UnityPurchasing.Initialize has
    /// been given it.
    /// </summary>
    public class ProductManager : ImmortalSingletonBase<ProductManager>, IStoreListener
    {
        [SerializeField]
        PurchaseHandler _purchaseHandler;

        public PurchaseHandler PurchaseHandler => _purchaseHandler;
        IAppleExtensions _appleExtensions;
        [SerializeField]
        ApprienConnection _apprienConfiguration;
        ApprienManager _apprienManager;

        /// <summary>
        /// Built in Initialize from the products that have an id for the current store; Purchase
        /// uses it to buy the Apprien variant id, and OnPurchaseFailed uses it to map a variant id
        /// back to its base id.
        /// </summary>
        ApprienProduct[] _apprienProducts;
        IExtensionProvider _extensionProvider;
        IGooglePlayStoreExtensions _googlePlayStoreExtensions;

        bool _isGooglePlayStoreSelected;
        /// <summary>
        /// Created in Initialize, so IsValidReceipt, and through it HasBeenPurchased and
        /// ProcessPurchase, depend on Initialize having run first.
        /// </summary>
        CrossPlatformValidator _purchaseValidator;
        /// <summary>
        /// Read through SaveLoadManager on every access, so it reflects whichever store data is
        /// currently loaded rather than a cached copy.
        /// </summary>
        public StoreData StoreData => GenericManager<SaveLoadManager>.Instance.CurrentStoreData;
        /// <summary>
        /// Passed as the source argument to ResourceManager for resources granted by real-money
        /// purchases.
        /// </summary>
        public const string StoreSource = "Store";
        public bool Initialized { get; private set; }
        /// <summary>
        /// Set by Purchase and cleared by ProcessPurchase and OnPurchaseFailed; ProcessPurchase
        /// treats any purchase callback that arrives while this is false as a restoration.
        /// </summary>
        public bool UserInitiatedPurchaseInProgress { get; private set; }

        /// <summary>
        /// Stays null until Unity IAP calls OnInitialized; the query methods below return empty
        /// results or false while it is null.
        /// </summary>
        IStoreController _storeController;
        ConfigurationBuilder _storeProducts;
        /// <summary>
        /// ConfirmPurchase and RestorePurchase raise this with the base IAP id (variant suffix
        /// removed by ApprienManager.GetBaseIAPId), while Purchase raises it with the
        /// store-specific id for free products; OnPurchase maps either form through
        /// PurchaseHandler.
        /// </summary>
        public event Action<string> OnProductPurchased;
        public event Action<string> OnProductPurchaseFailed;

        public event Action<SoftCurrencyProductOffer> OnSoftCurrencyOfferExpired;
        public event Action<SoftCurrencyProductOffer> OnSoftCurrencyOfferStarted;
        public event Action<TimeSpan> OnSoftCurrencyOfferRemainingTimeChanged;

        public event Action<TimedBundleInfo> OnTimedBundleExpired;

        /// <summary>
        /// When set, ProcessPurchase grants a purchase after the local receipt check alone and
        /// never calls PlayFab.
        /// </summary>
        [SerializeField]
        bool _skipPlayFabReceiptValidation;

        /// <summary>
        /// PurchaseHandler must set up its product lists first, because FromStoreProducts asks it
        /// for the current store type. Products are registered under their base ids, and
        /// UnityPurchasing.Initialize reports back later through OnInitialized or
        /// OnInitializeFailed. Until then, _storeController is null and HasBeenPurchased returns
        /// false, so the bundle pass at the end cannot detect owned non-consumables yet; later
        /// once-per-second passes in OnTimedOfferUpdate can.
        /// </summary>
        public void Initialize()
        {
            _purchaseHandler.InitializeProducts();
            _purchaseHandler.InitializeChestStoreProducts();
            _storeProducts =
                ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Products whose store-specific id for the current store is null or empty are left
            // out, so they never reach the Unity IAP catalog.
            _apprienProducts = FromStoreProducts(StoreData.StoreProducts);

            foreach (ApprienProduct product in _apprienProducts)
            {
                _storeProducts.AddProduct(product.BaseIAPId, product.ProductType);
            }

            // GetApprienIntegrationType returns GooglePlayStore on every platform, and the
            // application identifier serves as the Apprien app id.
            _apprienManager = new ApprienManager(GetApplicationId(), GetApprienIntegrationType(), _apprienConfiguration.Token);
            // The validator is given the generated tangle data for both stores and the application
            // identifier as the expected bundle id.
            _purchaseValidator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), GetApplicationId());
            UnityPurchasing.Initialize(this, _storeProducts);

            // Only bundles that are both flagged as bundles and active are resolved here; the same
            // filter is repeated in OnTimedOfferUpdate.
            for (int i = 0; i < StoreData.StoreProducts.Count; i++)
            {
                StoreProduct product = StoreData.StoreProducts[i];
                if (product.IsBundle && product.IsActive)
                {
                    ResolveProductState(product);
                }
            }
        }

        public void Awake()
        {
            // If InitializeSingleton returns false, this instance skips the subscription below, so
            // it never grants purchases.
            if (!InitializeSingleton(this)) return;

            // Every raise of OnProductPurchased, from a confirmation, a restoration or a free
            // product, passes through OnPurchase to grant the contents.
            OnProductPurchased += OnPurchase;
        }

        void OnDestroy()
        {
            OnProductPurchased -= OnPurchase;
        }

        /// <summary>
        /// Grants one store item to the inventory in the quantity configured for the given store
        /// type. The last two true flags are passed unchanged to each InventoryManager call.
        /// SettingsItem and unknown types only log an error and grant nothing.
        /// </summary>
        void ResolveItemPurchase(StoreItem storeItem, StoreType storeType)
        {
            switch (storeItem.InventoryItemType)
            {
                case InventoryItemType.RoomBlockItem:
                    GenericManager<InventoryManager>.Instance.AddRoomBlock(storeItem.GetQuantity(storeType),
                        storeItem.GetItemEnum<BlockMaterial>(), true, true);
                    break;
                case InventoryItemType.InteriorItem:
                    GenericManager<InventoryManager>.Instance.AddInterior(storeItem.GetQuantity(storeType),
                        storeItem.Tier,
                        storeItem.GetItemEnum<RoomInterior>(), true, true);
                    break;
                case InventoryItemType.WeaponItem:
                    GenericManager<InventoryManager>.Instance.AddWeapon(storeItem.GetQuantity(storeType),
                        storeItem.Tier,
                        storeItem.GetItemEnum<TowerTopArmStatus>(), null, null, true, true);
                    break;
                case InventoryItemType.DecorationItem:
                    GenericManager<InventoryManager>.Instance.AddDecoration(storeItem.GetQuantity(storeType),
                        storeItem.Tier,
                        storeItem.GetItemEnum<Decoration>(), true, true);
                    break;
                case InventoryItemType.SettingsItem:
                    Debug.LogError("Why an iap item set to be setting item? Localization key " +
                                   storeItem.GetLocalizationKey());
                    break;
                default:
                    Debug.LogError("ResolveItemPurchase with ID: " + storeItem.ItemId + " could not be processed");
                    break;
            }
        }

        /// <summary>
        /// Only Autumn and Winter are granted and applied. Grass and None log an error and return.
        /// Any other value throws ArgumentOutOfRangeException, which leaves OnPurchase before
        /// StoreData is saved.
        /// </summary>
        void ResolveIslandThemePurchase(StoreIslandTheme storeIslandTheme)
        {
            switch (storeIslandTheme.IslandTheme)
            {
                case IslandTheme.Grass:
                case IslandTheme.None:
                    Debug.LogError($"Somehow ended up purchasing {storeIslandTheme.IslandTheme}");
                    return;
                case IslandTheme.Autumn:
                case IslandTheme.Winter:
                    GenericManager<PlayerManager>.Instance.AddThemeAndApply(storeIslandTheme.IslandTheme);
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Non-gem resources go through GiveResource. Gems are added locally only when serverSideHc
        /// is false, which is true for both callers in this class because they use the default.
        /// </summary>
        void ResolveResourcePurchase(StoreResource resource, StoreType storeType, bool serverSideHc = false)
        {
            if (resource.CurrencyType != ResourceType.Gems)
            {
                GenericManager<ResourceManager>.Instance.GiveResource(resource.CurrencyType,
                    resource.GetQuantity(storeType), StoreSource, "RealMoneyPurchase", false);
            }
            else if (!serverSideHc)
            {
                GenericManager<ResourceManager>.Instance.AddHardCurrency(resource.GetQuantity(storeType),
                    "RealMoneyPurchase", StoreSource);
            }
        }

        /// <summary>
        /// Turns a purchased id into granted content. It maps the id to the static product, finds
        /// the matching controller product, and grants either the bundle contents or the single
        /// resource, theme, avatar or item. It then marks purchases, saves, and refreshes PlayFab
        /// currency, plus the inventory when a theme or avatar was included.
        /// </summary>
        void OnPurchase(string id)
        {
            GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();

            StoreType storeType = PurchaseHandler.GetCurrentStoreType();
            // The incoming id may be a store-specific or base id; PurchaseHandler maps it to the
            // static product id used for the lookup below.
            string iapStaticId = PurchaseHandler.GetProductIdByStoreSpecificId(id);
            Debug.Log("Applying purchased product with id " + iapStaticId);
            StoreProduct storeProduct = PurchaseHandler.GetStoreProductByIdOrDefault(iapStaticId);

            // If the product is unknown, the method returns before anything is granted or saved.
            if (storeProduct == null)
            {
                Debug.LogError("storeProduct == null");
                return;
            }

            // StoreSpecificData is indexed by the StoreType value cast to int, so its entries must
            // follow the enum's order.
            Product product = _storeController.products.WithStoreSpecificID(
                storeProduct.StoreSpecificData[(int)storeType].StoreSpecificId);
            var didPurchaseCrucialItem = false;

            if (product == null)
            {
                Debug.LogError("Product == null");
                return;
            }


            // A bundle that is not active skips this branch and falls through to the
            // single-content checks below.
            if (storeProduct.IsBundle && storeProduct.IsActive)
            {
                // Only bundles with no event id set HasBundlePurchases.
                if (!storeProduct.HasEventId)
                {
                    GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasBundlePurchases = true;
                }

                // Expiring the bundle, starting the next bundle interval and dropping its timed
                // entry make ShouldShowBundle and ResolveProductState stop offering it.
                StoreData.MakeProductExpired(storeProduct);
                StoreData.NextBundleInterval = storeProduct.GetNextBundleInterval();
                StoreData.RemoveActiveTimedBundle(storeProduct.GetId());

                for (int i = 0; i < storeProduct.Resources.Count; i++)
                {
                    ResolveResourcePurchase(storeProduct.Resources[i], storeType);
                }

                // Themes and avatars set the crucial flag, which makes the method refresh the
                // inventory from PlayFab at the end; HasPurchasedTheme and HasPurchasedAvatar read
                // that inventory.
                for (int i = 0; i < storeProduct.IslandThemes.Count; i++)
                {
                    didPurchaseCrucialItem = true;
                    ResolveIslandThemePurchase(storeProduct.IslandThemes[i]);
                }

                for (int i = 0; i < storeProduct.Avatars.Count; i++)
                {
                    didPurchaseCrucialItem = true;
                    ResolveAvatarPurchase(storeProduct.Avatars[i]);
                }

                for (int i = 0; i < storeProduct.Items.Count; i++)
                {
                    ResolveItemPurchase(storeProduct.Items[i], storeType);
                }

                StoreProductFeatureData productFeatureData =
                    GenericManager<FeatureManager>.Instance.GetStoreProductFeatureData(storeProduct);
                // Bundle analytics are sent only when FeatureManager returns non-default feature
                // data for this product.
                if (!Utility.IsDefault(productFeatureData))
                {
                    var remainingTime = StoreData.GetRemainingTime(storeProduct.GetId());

                    GenericManager<AnalyticsManager>.Instance.SendBundleAnalytics(productFeatureData, remainingTime);
                }
            }
            else if (storeProduct.IsResource)
            {
                ResolveResourcePurchase(storeProduct.GetSingularResource, storeType);
            }
            else if (storeProduct.IsIslandTheme)
            {
                didPurchaseCrucialItem = true;
                ResolveIslandThemePurchase(storeProduct.GetSingularIslandTheme);
            }
            else if (storeProduct.IsAvatar)
            {
                didPurchaseCrucialItem = true;
                ResolveAvatarPurchase(storeProduct.GetSingularAvatar);
            }
            else
            {
                ResolveItemPurchase(storeProduct.GetSingularItem, storeType);
            }

            // Every product except the beta pioneer avatar counts as a purchase for HasPurchases,
            // which HasNoSavedPurchases reads.
            if (storeProduct.StaticId != IAPProduct.BetaPioneerAvatar)
            {
                GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases = true;
            }

            // The save happens after all grants, so an exception in any grant above skips it.
            GenericManager<SaveLoadManager>.Instance.Save();

            GenericManager<PlayFabManager>.Instance.FetchVirtualCurrencyBalance();
            // The blocking popup stays open until UpdateInventoryFromPlayfab calls back and closes
            // it.
            if (didPurchaseCrucialItem)
            {
                GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey
                    .ProcessingPurchase);
                GenericManager<PlayFabManager>.Instance.UpdateInventoryFromPlayfab(() =>
                    GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup());
            }
        }

        void ResolveAvatarPurchase(StoreAvatar avatar)
        {
            GenericManager<PlayerManager>.Instance.UniqueAddAvatar(avatar.Avatar);
        }

        /// <summary>
        /// True only while the current offer is unseen and it is either not yet purchased, or the
        /// chest offer has expired or been collected. For example, an unseen offer that was already
        /// bought counts only after the chest offer expires or is collected.
        /// </summary>
        public bool HasUnseenSoftCurrencyOffer()
        {
            return !StoreData.CurrentSoftCurrencyOfferHasBeenSeen &&
                   (!CurrentSoftCurrencyProductOffer.HasBeenPurchased ||
                    GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferHasExpired() ||
                    GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ChestOfferHasCollected());
        }

        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the maximum, so the +1 makes
        /// MaximumPrice reachable; with a minimum of 50 and a maximum of 100, the price is 50 to
        /// 100 inclusive.
        /// </summary>
        int CalculateRandomPrice(SoftCurrencyProductMapping product)
        {
            return Random.Range(product.MinimumPrice, product.MaximumPrice + 1);
        }

        public SoftCurrencyProductOffer CurrentSoftCurrencyProductOffer { get; private set; }

        public event Action OnStoreInitialized;

        /// <summary>
        /// When no offer is set (equal to default), the current time is returned, so callers
        /// computing time left get zero.
        /// </summary>
        public DateTime GetCurrentSoftCurrencyOfferEndTime()
        {
            return !EqualityComparer<SoftCurrencyProductOffer>.Default.Equals(CurrentSoftCurrencyProductOffer, default(SoftCurrencyProductOffer))
                ? CurrentSoftCurrencyProductOffer.StartTime.Add(CurrentSoftCurrencyProductOffer.Duration)
                : TimeManager.GetCurrentTime();
        }

        /// <summary>
        /// The gates run in order: the bundle interval has finished, an active timed bundle exists
        /// for this product, the product is active, and any bundle after the first needs its
        /// predecessor expired. For example, order number 3 is shown only once the bundle with
        /// order number 2 is in the expired list.
        /// </summary>
        public bool ShouldShowBundle(StoreProduct product)
        {
            if (!StoreData.HasBundleIntervalFinished())
            {
                return false;
            }

            if (!StoreData.ActiveBundleExists(product.GetId()))
            {
                return false;
            }

            if (!StoreData.ProductIsActive(product))
            {
                Debug.Log("Not Showing bundle because product not active");
                return false;
            }

            if (product.BundleOrderNumber > 1)
            {
                var prevOrderNum = product.BundleOrderNumber;
                if (StoreData.GetExpiredBundleWithOrderNumber(prevOrderNum - 1) == null)
                {
                    Debug.Log("Not Showing bundle because previous bundle not expired yet");
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Moves the current offer's start back by span and keeps every other field. For example, a
        /// 60 minute offer that started 10 minutes ago has 20 minutes left after a 30 minute skip.
        /// The new start is also written to StoreData, so TryGetSavedSoftCurrencyOffer restores the
        /// same time.
        /// </summary>
        public void SkipSoftCurrencyOfferTime(TimeSpan span)
        {
            var offer = new SoftCurrencyProductOffer
            {
                Sprite = CurrentSoftCurrencyProductOffer.Sprite,
                StartTime = CurrentSoftCurrencyProductOffer.StartTime - span,
                Duration = CurrentSoftCurrencyProductOffer.Duration,
                HasBeenPurchased = CurrentSoftCurrencyProductOffer.HasBeenPurchased,
                Product = CurrentSoftCurrencyProductOffer.Product,
                SoftCurrencyCost = CurrentSoftCurrencyProductOffer.SoftCurrencyCost
            };
            CurrentSoftCurrencyProductOffer = offer;
            StoreData.CurrentSoftCurrencyOfferStartTimeStamp = offer.StartTime;
        }

        /// <summary>
        /// Returns an empty sequence before the store has initialized. Otherwise it reports all
        /// Apprien products as shown and returns the controller product found under each one's
        /// variant id.
        /// </summary>
        public IEnumerable<Product> GetAvailableProducts()
        {
            if (_storeController == null)
            {
                return Enumerable.Empty<Product>();
            }

            _apprienManager.ProductsShown(_apprienProducts);
            return _apprienProducts.Select(p => _storeController.products.WithID(p.ApprienVariantIAPId));
        }

        /// <summary>
        /// Compares storeId with each product's id after GetBaseIAPId strips the variant part; a
        /// null or empty storeId returns null without a lookup.
        /// </summary>
        public Product GetAvailableProduct(string storeId)
        {
            
            if (!string.IsNullOrEmpty(storeId))
            {
                _apprienManager.ProductsShown(_apprienProducts);
                foreach (Product product in GetAvailableProducts())
                {
                    string id = ApprienManager.GetBaseIAPId(product.definition.id);
                    if (storeId == id)
                    {
                        return product;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A true result means the transaction was started, not finished; the outcome arrives
        /// through ProcessPurchase or OnPurchaseFailed. It returns false before initialization or
        /// when the current store's id is not in the controller's catalog.
        /// </summary>
        public bool Purchase(StoreProduct storeProduct)
        {
            Debug.Log("Starting purchase of product " + storeProduct.GetId());
            
            if (!Initialized)
            {
                return false;
            }

            StoreType storeType = PurchaseHandler.GetCurrentStoreType();
            string productId = storeProduct.GetStoreSpecificId(storeType);
            
            if (_storeController.products.WithStoreSpecificID(productId) == null)
            {
                Debug.LogError($"Purchase product {productId} FAILED - Product not found in store controller");
                return false;
            }
            
            Debug.Log("Initiating a purchase of product with id " + productId);

            GenericManager<PopupManager>.Instance.LoadingSpinnerController.StartLoading();

            if (_storeController == null)
            {
                Debug.LogError("Store controller == default");
                return false;
            }

            // Must be set before the transaction starts, so ProcessPurchase counts the callback as
            // a purchase rather than a restoration.
            UserInitiatedPurchaseInProgress = true;

            bool success = true;

            // Free products trigger the purchase event right away
            if (storeProduct.FreePurchase)
            {
                // Free products raise the purchase event at once with the store-specific id, and
                // then continue to InitiatePurchase like any other product.
                OnProductPurchased?.Invoke(productId);
            }
            
            // Apprien products are matched by base id; when one is found, its variant id is what
            // the store is asked to sell.
            ApprienProduct apprienProduct = _apprienProducts.FirstOrDefault(item => item.BaseIAPId == productId);
            if (apprienProduct == null)
            {
                Debug.LogWarning("IAP Product with id " + productId +
                               " was not found in Apprien products, purchasing the default product");
                _storeController.InitiatePurchase(productId);
                return success;
            }


            _storeController.InitiatePurchase(apprienProduct.ApprienVariantIAPId);
            return success;
        }

        /// <summary>
        /// Contains lets variant ids match, so base id sc_x matches sc_x plus any suffix, and the
        /// receipt must also pass the local validator. Any other product whose id contains
        /// productId as a substring would match too.
        /// </summary>
        public bool HasBeenPurchased(string productId)
        {
            if (_storeController == null)
            {
                return false;
            }

            Product productTest =
                _storeController.products.all.FirstOrDefault(p => p.definition.id.Contains(productId) && IsValidReceipt(p.receipt)); // some purchases have a variant product ID
            return productTest != null;
        }

        public bool HasBeenPurchased(StoreProduct product)
        {
            // Only non-consumables count, so a consumable product never reports as purchased here.
            return product.ProductType == ProductType.NonConsumable && HasBeenPurchased(product.GetStoreSpecificId(PurchaseHandler.GetCurrentStoreType()));
        }

        public void RemoveDeveloperPurchasedItem(string productId)
        {
        }

        public IEnumerable<Receipt> GetReceipts()
        {
            if (_storeController == null)
            {
                return Enumerable.Empty<Receipt>();
            }

            // Each receipt string on a product that has one is parsed into a Receipt with
            // JsonUtility.
            return _storeController.products.all.Where(p => p.hasReceipt).Select(p => JsonUtility.FromJson<Receipt>(p.receipt));
        }


        bool HasNoSavedPurchases()
        {
            return !StoreData.HasPurchases;
        }

        /// <summary>
        /// Decides only by the saved HasPurchases flag and logs the outcome; it makes no call to
        /// the store.
        /// </summary>
        public void RestoreTransactions()
        {
            Debug.Log("Restore purchases initiated");
            if (HasNoSavedPurchases())
            {
                Debug.Log("Restoring purchases as the player has none currently saved");
                return;
            }

            Debug.LogWarning("Unable to restore purchases as the player has purchases saved");
        }


        /// <summary>
        /// Stores the controller and platform extensions before setting Initialized, so Purchase
        /// sees a usable controller once the flag is true, and then raises OnStoreInitialized.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();

            _storeController = controller;
            _extensionProvider = extensions;

            Initialized = true;

            Debug.Log("Store initialized");
            OnStoreInitialized?.Invoke();
        }


        public bool HasPurchasedTheme(IslandTheme theme)
        {
            // First throws InvalidOperationException if no theme data matches the theme.
            IslandThemeData islandThemeData = GenericManager<PlayerManager>.Instance.AllIslandThemes.First(themeData => themeData.IslandTheme == theme);
            return HasPurchasedTheme(islandThemeData);
        }

        public bool HasPurchasedTheme(IslandThemeData islandThemeData)
        {
            // Ownership comes from the PlayFab inventory under the current store's product id, not
            // from local receipts.
            string iapProduct = _purchaseHandler.GetStoreProductByIdOrDefault(islandThemeData.IAPProduct.ToString()).GetStoreSpecificId(PurchaseHandler.GetCurrentStoreType());
            return GenericManager<PlayFabManager>.Instance.HasItemInInventory(iapProduct);
        }

        bool IsClientRestored(string id)
        {
            return id.Contains("sc_island_theme_snow") ||
                   id.Contains("sc_block_wood_5") ||
                   id.Contains("sc_block_stone_1") ||
                   id.Contains("sc_block_iron_1") ||
                   id.Contains("sc_block_crystal_1");
        }


        public bool HasPurchasedAvatar(AvatarType avatar)
        {
            // First throws InvalidOperationException if KingdomDataStore has no data for the
            // avatar type.
            AvatarData avatarData =
                KingdomDataStore.Reference.AvatarDatas.First(data => data.AvatarType == avatar);
            return HasPurchasedAvatar(avatarData);
        }

        public bool HasPurchasedAvatar(AvatarData avatar)
        {
            string iapProduct = _purchaseHandler.GetIAPProductId(avatar.IAPProduct);

            return GenericManager<PlayFabManager>.Instance.HasItemInInventory(iapProduct);
        }

        public bool HasPurchasedItem(string productId)
        {
            return GenericManager<PlayFabManager>.Instance.HasItemInInventory(productId);
        }

        /// <summary>
        /// Initialized stays false after a failure, so Purchase keeps returning false.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("Store initialization failed");
        }

        /// <summary>
        /// These two codes are treated as final, so ProcessPurchase confirms and drops the
        /// transaction instead of leaving it pending.
        /// </summary>
        bool IsReceiptError(PlayFabErrorCode playFabErrorCode)
        {
            return playFabErrorCode == PlayFabErrorCode.InvalidReceipt ||
                   playFabErrorCode == PlayFabErrorCode.ReceiptCancelled;
        }

        /// <summary>
        /// Validates the receipt locally, then with PlayFab unless that is skipped, and grants
        /// through ConfirmPurchase or RestorePurchase. Returning Pending keeps the transaction open
        /// in Unity IAP until ConfirmPendingPurchase is called. A transaction left pending is
        /// delivered again later, for example on the next launch.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
        {
            Product product = purchaseEventArgs.purchasedProduct;
            // The flag is read and cleared at the start, so a following callback not preceded by
            // Purchase counts as a restoration.
            var isRestoration = !UserInitiatedPurchaseInProgress;
            UserInitiatedPurchaseInProgress = false;

            Debug.Log(
                $"Processing {(isRestoration ? "restoration" : "purchase")} of product with id {product.definition.id}");

            // An empty or locally invalid receipt is completed without granting anything, so the
            // store stops delivering it again.
            if (!IsValidReceipt(product.receipt))
            {
                Debug.LogWarning("Invalid receipt for product with id " + product.definition.id);
                GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                Debug.Log("Purchase processing of " + product.definition.id + " complete");
                return PurchaseProcessingResult.Complete;
            }

            // ConfirmPurchase and RestorePurchase call ConfirmPendingPurchase themselves, so the
            // Pending result here is closed by that call.
            if (_skipPlayFabReceiptValidation)
            {
                if (!isRestoration)
                {
                    ConfirmPurchase(purchaseEventArgs);
                }
                else
                {
                    Debug.Log("Restoration event. Product id: " + product.definition.id);
                    RestorePurchase(purchaseEventArgs);
                }

                GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                return PurchaseProcessingResult.Pending;
            }


            try
            {
                // The PlayFab check finishes asynchronously; the method returns Pending at once,
                // and the callback decides whether to grant and confirm.
                GenericManager<PlayFabManager>.Instance.ValidateReceipt(product, response =>
                {
                    // A failed request shows a connection error and leaves the transaction
                    // pending, so it is delivered again later.
                    if (!response.Success)
                    {
                        Debug.LogWarning(
                            (isRestoration ? "Restoration" : "Purchase") + " of product " + product.definition.id +
                            " failed due to an error. "
                                                                          + response.Error.GenerateErrorReport());
                        // Show a popup that is a waring to player to try later
                        GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(
                            LocalizationKey.NoServerConnection, 2.5f);
                        GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                        return;
                    }

                    // && binds tighter than ||, so this reads as: an error during restoration
                    // other than ReceiptAlreadyUsed, or any error during a purchase. For example,
                    // a restoration that gets ReceiptAlreadyUsed passes on to the restore branch
                    // below.
                    if (response.Error != null && isRestoration && response.Error.Error !=
                        PlayFabErrorCode.ReceiptAlreadyUsed || response.Error != null && !isRestoration)
                    {
                        Debug.LogWarning("Attempted to " + (isRestoration ? "restore" : "purchase") + " product " +
                                         product.definition.id + " but an error occured. " + response.Error
                                             .GenerateErrorReport());

                        // Only InvalidReceipt and ReceiptCancelled confirm the transaction without
                        // a grant; other errors leave it pending.
                        if (IsReceiptError(response.Error.Error))
                        {
                            Debug.LogWarning("Confirmed receipt error while " +
                                             (isRestoration ? "restoring" : "purchasing") + " product " +
                                             product.definition.id);
                            Debug.Log("Purchase processing of " + product.definition.id + " complete");
                            _storeController.ConfirmPendingPurchase(product);
                        }


                        GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                        return;
                    }

                    // By this point a restoration has either no error or ReceiptAlreadyUsed, and
                    // both lead to RestorePurchase.
                    if (isRestoration)
                    {
                        bool alreadyPurchased = response.Error == null;
                        Debug.Log("Restoration event. Product id: " + product.definition.id);
                        if (response.Error != null && response.Error.Error ==
                            PlayFabErrorCode.ReceiptAlreadyUsed || alreadyPurchased)
                        {
                            RestorePurchase(purchaseEventArgs);
                        }
                        else
                        {
                            Debug.LogWarning("Restoration not successful for product " + product.definition.id + ". " +
                                             (response.Error != null ? response.Error.GenerateErrorReport() : ""));
                        }
                    }
                    else
                    {
                        ConfirmPurchase(purchaseEventArgs);
                    }

                    GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                });
            }
            catch (Exception e)
            {
                // Only exceptions thrown while starting ValidateReceipt are caught here, not ones
                // inside the callback. The transaction is completed without any grant.
                Debug.LogError($"Receipt Validation error: {e.Message} stack trace: {e.StackTrace} source: {e.Source}");
                GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection,
                    2.5f);
                return PurchaseProcessingResult.Complete;
            }


            // Return a flag indicating whether this product has completely been received, or if the application needs
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still
            // saving purchased products to the cloud, and when that save is delayed. Resolve the purchase event once done
            // PurchaseProcessingResult.Complete when fully processing a purchase.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Purchase analytics are skipped for developer players. The transaction is confirmed
        /// before the event is raised, so it is closed with the store even if granting in
        /// OnPurchase then throws.
        /// </summary>
        void ConfirmPurchase(PurchaseEventArgs purchaseEventArgs)
        {
            Product product = purchaseEventArgs.purchasedProduct;
            Debug.Log("Purchase success for " + product.definition.id);

            if (!GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper)
            {
                GenericManager<AnalyticsManager>.Instance.SendAnalyticsPurchase(purchaseEventArgs);
            }

            Debug.Log("Purchase processing of " + product.definition.id + " complete");
            _storeController.ConfirmPendingPurchase(product);

            OnProductPurchased?.Invoke(ApprienManager.GetBaseIAPId(product.definition.id));
        }

        /// <summary>
        /// Raises the purchase event before confirming and sends no purchase analytics; an
        /// exception in OnPurchase leaves the transaction pending.
        /// </summary>
        void RestorePurchase(PurchaseEventArgs purchaseEventArgs)
        {
            Product product = purchaseEventArgs.purchasedProduct;
            Debug.Log("Restoration event. Product id: " + product.definition.id);
            OnProductPurchased?.Invoke(ApprienManager.GetBaseIAPId(product.definition.id));

            Debug.Log("Restoration success for product " + product.definition.id);
            _storeController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Maps the failed variant id back to its base id for subscribers. First throws
        /// InvalidOperationException if no Apprien product has that variant id.
        /// </summary>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogWarning($"Purchase of product with id {i.definition.id} failed with reason {p}");

            GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();

            // Clearing the flag here means a later callback without a new Purchase is treated as a
            // restoration.
            UserInitiatedPurchaseInProgress = false;
            OnProductPurchaseFailed?.Invoke(
                _apprienProducts.First(prod => prod.ApprienVariantIAPId == i.definition.id).BaseIAPId);
        }

        /// <summary>
        /// Runs every frame. It uses the offer in memory, else the one saved in StoreData, else a
        /// new one. Once the end time passes, it raises the expired event and rolls a new offer;
        /// otherwise it reports the time left. For example, start 12:00 and a 30 minute duration at
        /// 12:10 reports 20 minutes.
        /// </summary>
        void OnSoftCurrencyOfferUpdate()
        {
            if (!TryGetActiveSoftCurrencyOffer(out SoftCurrencyProductOffer offer))
            {
                offer = TryGetSavedSoftCurrencyOffer(out SoftCurrencyProductOffer savedOffer)
                    ? savedOffer
                    : GetNewSoftCurrencyOffer();
            }

            CurrentSoftCurrencyProductOffer = offer;
            var remainingTime = offer.StartTime.Add(offer.Duration) - TimeManager.GetCurrentTime();
            if (remainingTime < TimeSpan.Zero)
            {
                OnSoftCurrencyOfferExpired?.Invoke(offer);
                RollNewSoftCurrencyOffer();
            }
            else
            {
                OnSoftCurrencyOfferRemainingTimeChanged?.Invoke(remainingTime);
            }
        }

        /// <summary>
        /// Besides replacing the current offer, this marks a re-roll as available in StoreData and
        /// raises OnSoftCurrencyOfferStarted.
        /// </summary>
        public void RollNewSoftCurrencyOffer()
        {
            var offer = GetNewSoftCurrencyOffer();

            StoreData.CurrentSoftCurrencyOfferReRollAvailable = true;
            CurrentSoftCurrencyProductOffer = offer;
            OnSoftCurrencyOfferStarted?.Invoke(offer);
        }

        /// <summary>
        /// Wraps each product's store-specific id for the current store in an ApprienProduct,
        /// skipping products with a null or empty id.
        /// </summary>
        ApprienProduct[] FromStoreProducts(List<StoreProduct> storeProducts)
        {
            var products = new List<ApprienProduct>();
            StoreType storeType = PurchaseHandler.GetCurrentStoreType();

            foreach (StoreProduct storeProduct in storeProducts)
            {
                string productId = storeProduct.GetStoreSpecificId(storeType);

                if (!string.IsNullOrEmpty(productId))
                {
                    products.Add(new ApprienProduct(productId, storeProduct.ProductType));
                }
            }

            return products.ToArray();
        }

        /// <summary>
        /// Picks a random offer product with a random price and writes every field to StoreData,
        /// marked unseen and unpurchased, so TryGetSavedSoftCurrencyOffer can rebuild it after a
        /// restart.
        /// </summary>
        SoftCurrencyProductOffer GetNewSoftCurrencyOffer()
        {
            SoftCurrencyProductMapping product = _purchaseHandler.GetRandomSoftCurrencyOfferProduct();
            var productOffer = new SoftCurrencyProductOffer
            {
                Sprite = product.Sprite,
                StartTime = TimeManager.GetCurrentTime(),
                HasBeenPurchased = false,
                Product = product.Product,
                SoftCurrencyCost = CalculateRandomPrice(product),
                Duration = TimeSpan.FromMinutes(_purchaseHandler.SoftCurrencyOfferDurationInMinutes),
            };

            StoreData.CurrentSoftCurrencyOfferStartTimeStamp = productOffer.StartTime;
            StoreData.CurrentSoftCurrencyOffer = productOffer.Product;
            StoreData.CurrentSoftCurrencyOfferHasBeenPurchased = productOffer.HasBeenPurchased;
            StoreData.CurrentSoftCurrencyOfferPrice = productOffer.SoftCurrencyCost;
            StoreData.CurrentSoftCurrencyOfferHasBeenSeen = false;

            return productOffer;
        }

        bool TryGetSavedSoftCurrencyOffer(out SoftCurrencyProductOffer productOffer)
        {
            DateTime savedOfferTimestamp = StoreData.CurrentSoftCurrencyOfferStartTimeStamp;
            SoftCurrencyProduct savedOfferProduct = StoreData.CurrentSoftCurrencyOffer;
            int currentOfferPrice = StoreData.CurrentSoftCurrencyOfferPrice;

            // A saved offer counts only when both its product and start time differ from their
            // defaults.
            if (savedOfferProduct != default && savedOfferTimestamp != default)
            {
                SoftCurrencyProductMapping product =
                    _purchaseHandler.GetSoftCurrencyOfferProduct(savedOfferProduct);

                // The price and purchased flag come from the save, while the sprite and duration
                // come from the current PurchaseHandler settings.
                productOffer = new SoftCurrencyProductOffer
                {
                    Product = product.Product,
                    HasBeenPurchased = StoreData.CurrentSoftCurrencyOfferHasBeenPurchased,
                    SoftCurrencyCost = currentOfferPrice,
                    Sprite = product.Sprite,
                    StartTime = savedOfferTimestamp,
                    Duration = TimeSpan.FromMinutes(_purchaseHandler.SoftCurrencyOfferDurationInMinutes),
                };

                return true;
            }

            productOffer = default;
            return false;
        }

        bool TryGetActiveSoftCurrencyOffer(out SoftCurrencyProductOffer offer)
        {
            offer = CurrentSoftCurrencyProductOffer;
            // Any offer that differs from the default value counts as active, even an expired one;
            // OnSoftCurrencyOfferUpdate checks expiry separately.
            return !EqualityComparer<SoftCurrencyProductOffer>.Default.Equals(CurrentSoftCurrencyProductOffer, default);
        }

        void Update()
        {
            // Nothing runs until SaveLoadManager reports migrations done, so offer and bundle
            // logic only reads migrated StoreData.
            if(!GenericManager<SaveLoadManager>.Instance.MigrationsDone) return;
            OnSoftCurrencyOfferUpdate();
            OnTimedOfferUpdate();
        }

        /// <summary>
        /// Starts at the default DateTime, so the first OnTimedOfferUpdate call runs at once.
        /// </summary>
        public DateTime _nextTimedOfferUpdate = new DateTime();
        void OnTimedOfferUpdate()
        {
            DateTime now = TimeManager.GetCurrentTime();
            
            if(now < _nextTimedOfferUpdate) return;
            
            // Limits bundle resolution to at most once per second of TimeManager time, though
            // Update calls this every frame.
            _nextTimedOfferUpdate = now.AddSeconds(1);
            
            for (int i = 0; i < StoreData.StoreProducts.Count; i++)
            {
                StoreProduct product = StoreData.StoreProducts[i];
                if (product.IsBundle && product.IsActive)
                {
                    ResolveProductState(product);
                }
            }
        }

        /// <summary>
        /// Starts a coroutine that fetches Apprien prices and then adds each product's variant id
        /// to the configuration builder.
        /// </summary>
        void UpdateApprienPrices()
        {
            StartCoroutine(_apprienManager.FetchApprienPrices(_apprienProducts, () =>
            {
                foreach (ApprienProduct product in _apprienProducts)
                {
                    _storeProducts.AddProduct(product.ApprienVariantIAPId, product.ProductType);
                }

                Debug.Log("Updated Apprien prices");
            }));
        }

        ApprienIntegrationType GetApprienIntegrationType()
        {
            return ApprienIntegrationType.GooglePlayStore;
        }

        string GetApplicationId()
        {
            return Application.identifier;
        }

        /// <summary>
        /// Null or empty receipts fail without calling the validator; an invalid receipt fails
        /// through IAPSecurityException, and other exception types are not caught here.
        /// </summary>
        bool IsValidReceipt(string receipt)
        {
            Debug.Log("Locally validating receipt " + receipt);
            if (string.IsNullOrEmpty(receipt))
            {
                return false; // Return false to tell UnityPurchasing that the receipt is still not valid so that an receipt validation will be attempted to happen.
            }

            try
            {
                _purchaseValidator.Validate(receipt);
                Debug.Log("Validated receipt " + receipt);
                // Valid receipt
                return true;
            }
            catch (IAPSecurityException exception)
            {
                // Invalid receipt!
                Debug.LogWarning("Invalid receipt: " + receipt + " . Exception: " + exception.Message);
                return false;
            }
        }


        void OnTransactionsRestored(bool success)
        {
            Debug.Log("Transactions restored." + success);
        }

        /// <summary>
        /// Analytics get the offer as it was before being marked purchased. The flag is then set in
        /// memory and StoreData before PurchaseHandler handles the product.
        /// </summary>
        public void OnSoftCurrencyProductPurchased(SoftCurrencyProduct productId)
        {
            var offer = new SoftCurrencyProductOffer
            {
                Sprite = CurrentSoftCurrencyProductOffer.Sprite,
                StartTime = CurrentSoftCurrencyProductOffer.StartTime,
                Duration = CurrentSoftCurrencyProductOffer.Duration,
                HasBeenPurchased = true,
                Product = CurrentSoftCurrencyProductOffer.Product,
                SoftCurrencyCost = CurrentSoftCurrencyProductOffer.SoftCurrencyCost
            };
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsSoftCurrencyOfferPurchased(CurrentSoftCurrencyProductOffer);
            CurrentSoftCurrencyProductOffer = offer;
            StoreData.CurrentSoftCurrencyOfferHasBeenPurchased = true;

            _purchaseHandler.OnSoftCurrencyProductPurchased(productId);
        }

        /// <summary>
        /// Advances one bundle's lifecycle once the level limit is reached. Event bundles expire
        /// when their event expires. Trigger bundles wait for the bundle interval, then expire when
        /// owned or when their timed entry runs out. Otherwise a timed entry is started once any
        /// predecessor has expired.
        /// </summary>
        public void ResolveProductState(StoreProduct product)
        {
            if (!product.IsLevelLimitReachedForOffer())
            {
                return;
            }

            if (product.HasEventId) // Bundles with EventId
            {
                if (!StoreData.ProductHasExpired(product))
                {
                    // If the event is expired, expire the product
                    if (GenericManager<EventManager>.Instance.IsEventExpired(product.EventId))
                    {
                        StoreData.MakeProductExpired(product);
                    }
                }
            }
            else // Bundles with a trigger condition
            {
                if (!StoreData.HasBundleIntervalFinished())
                {
                    return;
                }
                
                string productId = product.GetId();

                // 1. Check if purchased
                if (product.ProductType == ProductType.NonConsumable && HasBeenPurchased(product.GetStoreSpecificId(PurchaseHandler.GetCurrentStoreType())))
                {
                    if (!StoreData.ProductHasExpired(product))
                    {
                        StoreData.MakeProductExpired(product);

                        StoreData.NextBundleInterval = product.GetNextBundleInterval();
                        StoreData.RemoveActiveTimedBundle(product.GetId());
                    }

                    return;
                }

                // 2. Check if Timed Bundle still valid
                TimedBundleInfo store = StoreData.GetActiveTimedBundle(product.GetId());
                // An ended timed entry expires the product once, raises OnTimedBundleExpired,
                // starts the next interval and removes the entry.
                if (store != null && store.HasExpired()) // Expired timed bundles
                {
                    if (!StoreData.ProductHasExpired(product))
                    {
                        TimedBundleInfo bundle = store;
                        StoreData.MakeProductExpired(product);
                        OnTimedBundleExpired?.Invoke(bundle);
                        StoreData.NextBundleInterval = product.GetNextBundleInterval();
                        StoreData.RemoveActiveTimedBundle(product.GetId());
                    }

                    return;
                }

                // A bundle with order number 2 waits here until the bundle with order number 1 is
                // expired.
                if (product.BundleOrderNumber > 1)
                {
                    var prevOrderNum = product.BundleOrderNumber;
                    if (StoreData.GetExpiredBundleWithOrderNumber(prevOrderNum - 1) == null)
                    {
                        return;
                    }
                }

                // A timed entry is added only for products with a duration, no existing entry and
                // active status, so later passes do not restart its end time.
                if (product.HasDuration && !StoreData.ActiveBundleExists(product.GetId()) &&
                    StoreData.ProductIsActive(product))
                {
                    var activeBundle = new TimedBundleInfo
                    {
                        StartTime = TimeManager.GetCurrentTime(),
                        EndTime = product.GetEndTime(),
                        BundleId = productId,
                        EventId = product.EventId
                    };
                    StoreData.AddActiveTimedBundle(activeBundle);
                    Debug.Log("Start showing this bundle offer : " + productId);
                }
            }
        }

        /// <summary>
        /// Shows the bundle popup for each active timed bundle not yet offered and sets HasOffered,
        /// so each bundle is offered once. Nothing is shown while the bundle interval is still
        /// running.
        /// </summary>
        public void TryShowOffer()
        {
            if (!StoreData.HasBundleIntervalFinished())
            {
                return;
            }

            foreach (TimedBundleInfo bundle in StoreData.ActiveTimedBundles)
            {
                if (!bundle.HasOffered)
                {
                    StoreProduct product = StoreData.GetStoreProduct(bundle.BundleId);

                    GenericManager<PopupManager>.Instance.BundleOfferPopup.SetProductID(product.GetId());
                    GenericManager<PopupManager>.Instance.BundleOfferPopup.Show(true);

                    bundle.HasOffered = true;
                }
            }
        }
    }
}
