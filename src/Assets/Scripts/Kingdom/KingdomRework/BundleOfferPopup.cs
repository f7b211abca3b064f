/*
 * Displays a bundle offer from the store data and lists its contents as instantiated
 * BundleProductUIController entries. Each time the component is enabled, Initialize resolves the
 * product and requires either an active timed bundle or an active event as its time source. It
 * then checks the level, match, expiry and active rules and hides the popup on the first failed
 * check. Update shows the countdown from that same source and hides the popup once the product
 * expires. SetProductID switches the product by toggling the component, which reruns Initialize.
 */
namespace SiegeCastles
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityUtilities;

    public class BundleOfferPopup : MonoBehaviour
    {
        [SerializeField]
        private Transform _bundleProductParent = null;

        [SerializeField]
        private BundleProductUIController _bundleProductPrefab = null;

        /// <summary>
        /// When not None, Initialize looks up the product by this enum's name, which overrides any
        /// StoreProduct assigned from outside.
        /// </summary>
        [SerializeField]
        private IAPProduct _staticProductId = IAPProduct.None;

        [SerializeField]
        private TextMeshProUGUI _productName = null;

        [SerializeField]
        private TextMeshProUGUI _remainingTime = null;

        [SerializeField]
        private TextMeshProUGUI _description = null;

        /// <summary>
        /// Frame sprites indexed directly by tier; a tier outside the array throws.
        /// </summary>
        [SerializeField]
        private Sprite[] _tierFrames = null;

        public StoreProduct _storeProduct = null;

        /// <summary>
        /// Time source for products without an event ID; gameEvent is the time source for products
        /// with one.
        /// </summary>
        private TimedBundleInfo _timedBundleInfo = null;

        /// <summary>
        /// Controllers created by CreateBundleProduct since the last Initialize.
        /// </summary>
        private List<BundleProductUIController> _bundleProductUiControllers = new List<BundleProductUIController>();

        private GameEvent gameEvent = null;

        /// <summary>
        /// Queried from the store data on every read rather than cached.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                return GenericManager<ProductManager>.Instance.StoreData.ProductHasExpired(StoreProduct);
            }
        }

        public StoreProduct StoreProduct
        {
            get
            {
                return this._storeProduct;
            }

            set
            {
                this._storeProduct = value;
            }
        }

        /// <summary>
        /// Rebuilds from scratch on every enable, including the re-enable done by SetProductID.
        /// </summary>
        private void OnEnable()
        {
            this.Initialize();
        }

        private void Update()
        {
            if (_storeProduct == null)
            {
                return;
            }

            if (_storeProduct.HasDuration)
            {
                if (!IsExpired)
                {
                    // Initialize hides the popup unless the matching source was found, so the
                    // source read here is the one it set.
                    System.TimeSpan remainingTime = _storeProduct.HasEventId ? gameEvent.GetRemainingTime() : _timedBundleInfo.GetRemainingTime();
                    _remainingTime.text = Utility.GetPrettyTime(remainingTime) + " <sprite=38>";
                }
                else
                {
                    // Hiding deactivates the object, which also stops further Update calls.
                    Show(false);
                }
            }
            else
            {
                // Products without a duration show no countdown.
                _remainingTime.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the whole GameObject, not only this component.
        /// </summary>
        public void Show(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetProductID(string productID)
        {
            // Disabling first means a parse failure leaves the component disabled, so neither
            // Update nor Initialize runs for a bad ID. On success, re-enabling on an active object
            // fires OnEnable, which rebuilds the popup with the new product.
            enabled = false;

            if (System.Enum.TryParse(productID, out IAPProduct result))
            {
                _staticProductId = result;
                enabled = true;
            }
        }

        private void Initialize()
        {
            // Look up store product
            StoreData store = GenericManager<ProductManager>.Instance.StoreData;
            
            // With None, the product assigned through StoreProduct is used as it is.
            if (_staticProductId != IAPProduct.None)
            {
                _storeProduct = store.GetStoreProduct(_staticProductId.ToString());
            }

            if (_storeProduct == null)
            {
                this.Show(false);
                return;
            }

            if (!_storeProduct.HasEventId)
            {
                // Products without an event ID need an active timed bundle for their countdown.
                _timedBundleInfo = store.GetActiveTimedBundle(_storeProduct.GetId());
                if (_timedBundleInfo == null)
                {
                    this.Show(false);
                    return;
                }
            }
            else
            {
                // Get Current Event
                gameEvent = GenericManager<EventManager>.Instance.GetActiveEvent();
                // Products with an event ID need an active event for their countdown.
                if (gameEvent == null)
                {
                    this.Show(false);
                    return;
                }
            }

            // Check level requirements
            if (!_storeProduct.IsLevelLimitReachedForOffer())
            {
                this.Show(false);
                return;
            }

            // Check match requirements
            if (!_storeProduct.IsMatchLimitReachedForOffer())
            {
                this.Show(false);
                return;
            }

            // Check expiration time
            if (store.ProductHasExpired(_storeProduct))
            {
                this.Show(false);
                return;
            }

            // Check if product is active
            if (!_storeProduct.IsActive)
            {
                this.Show(false);
                return;
            }

            // Give Properties
            if (_productName != null)
            {
                // Name and description fields are optional; null fields are skipped.
                _productName.text = GenericManager<TranslationService>.Instance.Get(_storeProduct.GetNameLocalizationKey());
            }

            if (_description != null)
            {
                _description.text = GenericManager<TranslationService>.Instance.Get(_storeProduct.GetDescriptionLocalizationKey());
            }

            // Create offer content
            StoreType storeType = GenericManager<ProductManager>.Instance.PurchaseHandler.GetCurrentStoreType();

            // Releases the controllers from the previous Initialize. The list is then cleared, and
            // every child of the content parent is destroyed as well.
            for (int i = 0; i < _bundleProductUiControllers.Count; i++)
            {
                Destroy(_bundleProductUiControllers[i]);
            }

            _bundleProductUiControllers.Clear();
            this.ClearBundleContents();

            // Show Resources
            for (int i = 0; i < _storeProduct.Resources.Count; i++)
            {
                StoreResource resource = _storeProduct.Resources[i];
                // Quantities depend on the current store type, so the same product can show
                // different amounts per store type.
                int resourceAmount = resource.GetQuantity(storeType);
                Sprite resourceSprite = KingdomDataStore.GetResourceIcon(resource.CurrencyType);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(resourceAmount, resourceSprite, null);
            }

            // Show Avatars
            for (int i = 0; i < _storeProduct.Avatars.Count; i++)
            {
                StoreAvatar storeAvatar = _storeProduct.Avatars[i];
                var avatarSprite = KingdomDataStore.AvatarDataByType(storeAvatar.Avatar).AvatarImageUI;
                // Avatars use a fixed tier index of 3.
                Sprite tierSprite = this.GetItemTierSprite(3);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(0, avatarSprite, tierSprite);
                bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(LocalizationKey.AvatarSelectLabel));
                bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(storeAvatar.GetLocalizationKey()));
            }

            // Show Islands
            for (int i = 0; i < _storeProduct.IslandThemes.Count; i++)
            {
                StoreIslandTheme islandTheme = _storeProduct.IslandThemes[i];
                var islandSprite = GenericManager<PlayerManager>.Instance.GetThemeData(islandTheme.IslandTheme).ThemeIconSprite;
                // Island themes use the same fixed tier index 3 as avatars.
                Sprite tierSprite = this.GetItemTierSprite(3);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(0, islandSprite, tierSprite);
                bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(LocalizationKey.IslandThemeLabel));
                bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(islandTheme.GetLocalizationKey()));
            }

            // Show Items
            for (int i = 0; i < _storeProduct.Items.Count; i++)
            {
                StoreItem storeItem = _storeProduct.Items[i];
                int itemAmount = storeItem.GetQuantity(storeType);
                Sprite itemSprite = ItemDataStore.Reference.GetItemSprite(storeItem, false);
                // Items use their own tier, so each item tier needs a frame in _tierFrames.
                Sprite tierSprite = this.GetItemTierSprite(storeItem.Tier);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(itemAmount, itemSprite, tierSprite);
            }

            // Show HC Products
            for (int i = 0; i < _storeProduct.HardCurrencyProducts.Count; i++)
            {
                HardCurrencyProductInfo product = _storeProduct.HardCurrencyProducts[i];
                Sprite itemSprite = product.Sprite;
                Sprite tierSprite = this.GetItemTierSprite(product.Tier);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(0, itemSprite, tierSprite);

                // A key of 0 is treated as unset and leaves the label untouched; the name check
                // below follows the same rule.
                if (product.LabelLocalizationKey != 0)
                {
                    bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(product.LabelLocalizationKey));
                }

                if (product.NameLocalizationKey != 0)
                {
                    bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(product.NameLocalizationKey));
                }

                if (!string.IsNullOrEmpty(product.SpecialOfferText))
                {
                    bundleProduct.SetOffer(product.SpecialOfferText);
                }

                // Hides the entry's embedded hard-currency product view.
                bundleProduct.HCStoreProduct.Show(false);
            }

            // Show SC Products
            for (int i = 0; i < _storeProduct.SoftCurrencyProducts.Count; i++)
            {
                SoftCurrencyProductInfo product = _storeProduct.SoftCurrencyProducts[i];
                Sprite itemSprite = product.Sprite;
                Sprite tierSprite = this.GetItemTierSprite(product.Tier);
                BundleProductUIController bundleProduct = this.CreateBundleProduct();
                bundleProduct.Initialize(0, itemSprite, tierSprite);

                if (product.LabelLocalizationKey != 0)
                {
                    bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(product.LabelLocalizationKey));
                }

                if (product.NameLocalizationKey != 0)
                {
                    bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(product.NameLocalizationKey));
                }

                if (!string.IsNullOrEmpty(product.SpecialOfferText))
                {
                    bundleProduct.SetOffer(product.SpecialOfferText);
                }

                // Hides the entry's embedded soft-currency product view, as in the hard-currency
                // loop.
                bundleProduct.SCStoreProduct.Show(false);
            }
        }

        /// <summary>
        /// Returns the frame at index tier without a bounds check; for example, tier 3 reads the
        /// fourth sprite.
        /// </summary>
        private Sprite GetItemTierSprite(int tier)
        {
            return this._tierFrames[tier];
        }

        /// <summary>
        /// Instantiates an entry under the content parent and records it so the next Initialize can
        /// destroy it.
        /// </summary>
        private BundleProductUIController CreateBundleProduct()
        {
            BundleProductUIController bundleProduct = Instantiate(_bundleProductPrefab, _bundleProductParent);
            _bundleProductUiControllers.Add(bundleProduct);
            return bundleProduct;
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so removing children while enumerating the
        /// transform does not disturb the loop.
        /// </summary>
        private void ClearBundleContents()
        {
            foreach (Transform child in _bundleProductParent.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Hides this popup before switching the kingdom to the store.
        /// </summary>
        public void OpenStore()
        {
            Show(false);
            KingdomStateManager.Instance.GoToStore();
        }
    }
}
