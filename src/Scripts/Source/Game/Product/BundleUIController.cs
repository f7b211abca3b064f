/*
 * Shows one store bundle: a header with price, name, description and an optional countdown, plus
 * one child entry for each resource, avatar, island theme, item and currency offer the bundle
 * grants, and it forwards purchase clicks. A caller supplies the product through Initialize, and
 * until StoreProduct is set, Update deactivates the object. Initialize also resolves a second
 * product reference, taken either from the serialized IAP enum or from the passed product. That
 * reference drives the text and decides whether the countdown comes from the active game event or
 * from an active timed bundle. Child entries are built from the passed product's lists through
 * CreateBundleProduct, which also records them in a list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;
using TMPro;
using System;
using System.Collections.Generic;

namespace SiegeCastles
{

    public class BundleUIController : MonoBehaviour
    {
        /// <summary>
        /// Listeners subscribe here, and OnButtonClicked raises the event with ProductId, but only
        /// while a server connection exists.
        /// </summary>
        public PurchaseButtonClicked PurchaseButtonClicked { get { return PurchaseButtonClickedField; } }
        [SerializeField] private PurchaseButtonClicked PurchaseButtonClickedField = new PurchaseButtonClicked();

        [SerializeField] private Transform _bundleProductParent;
        [SerializeField] private BundleProductUIController _bundleProductPrefab;

        [SerializeField] private Button _purchaseButton;

        /// <summary>
        /// When this is not IAPProduct.None, its enum name becomes the product id, and Initialize
        /// looks the store product up by that name instead of using the passed one.
        /// </summary>
        [SerializeField] private IAPProduct _staticProductId;

        [SerializeField] private TextMeshProUGUI _productPrice;
        [SerializeField] private TextMeshProUGUI _productName;
        [SerializeField] private TextMeshProUGUI _description;
        [SerializeField] private TextMeshProUGUI _remainingTime;

        /// <summary>
        /// Indexed directly by tier, counting from zero: tier 3 picks the fourth sprite, so the
        /// array must be longer than any tier in the data.
        /// </summary>
        [SerializeField] private Sprite[] _tierFrames;

        /// <summary>
        /// Passed to the hard and soft currency child entries so that a purchase made inside one of
        /// them reaches the caller of Initialize.
        /// </summary>
        private Action _onPurchased;

        private List<BundleProductUIController> _bundleProductUiControllers = new List<BundleProductUIController>();

        private string _dynamicProductId;
        private DateTime _nextTimerUpdate;
        /// <summary>
        /// Product used for the name, the description and the choice between event and bundle
        /// timer; it differs from StoreProduct whenever a static id is set.
        /// </summary>
        private StoreProduct _storeProduct = null;
        /// <summary>
        /// Initialize sets only one of this field and gameEvent, depending on whether _storeProduct
        /// has an event id, and Update reads that same one.
        /// </summary>
        private TimedBundleInfo _timedBundleInfo = null;

        private GameEvent gameEvent;

        /// <summary>
        /// Becomes true as soon as Initialize assigns StoreProduct, even if Initialize later
        /// returns early without filling the text and children.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return StoreProduct != null;
            }
        }
        public StoreProduct StoreProduct { get; private set; }
        public string ProductId
        {
            get
            {
                if (_staticProductId == IAPProduct.None)
                {
                    return _dynamicProductId;
                }
                return _staticProductId.ToString();
            }
        }

        /// <summary>
        /// Asks ProductManager's StoreData about StoreProduct, the passed product, not about
        /// _storeProduct.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                return GenericManager<ProductManager>.Instance.StoreData.ProductHasExpired(StoreProduct);
            }
        }

        /// <summary>
        /// Before Initialize, the object deactivates itself, and Unity then stops calling Update
        /// until something activates the object again.
        /// </summary>
        private void Update()
        {
            if (!IsInitialized)
            {
                Show(false);
                return;
            }

            if (_remainingTime == null)
            {
                return;
            }

            // The duration check reads StoreProduct, but the timer source is chosen by
            // _storeProduct's event id; the chosen source must be the field Initialize filled.
            if (StoreProduct.HasDuration)
            {
                // Once the product has expired, the label keeps its last value, because nothing
                // here clears or hides it.
                if (!IsExpired)
                {
                    TimeSpan remainingTime;
                    if (_storeProduct.HasEventId)
                    {
                        remainingTime = gameEvent.GetRemainingTime();
                     }
                    else
                    {
                        remainingTime = _timedBundleInfo.GetRemainingTime();
                    }
                    // GetPrettyTime formats the span, and the TextMeshPro sprite tag adds an
                    // inline icon from the label's sprite asset.
                    _remainingTime.text = Utility.GetPrettyTime(remainingTime) + " <sprite=38>";
                    
                }
            }
            else
            {
                // Products without a duration hide the countdown label entirely.
                _remainingTime.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Disables the component first, so a failed parse leaves it disabled with no static id.
        /// Enum.TryParse here is case-sensitive and also accepts numeric strings, so "2" succeeds
        /// even when no member has that value.
        /// </summary>
        public void SetProductID(string productID)
        {
            enabled = false;
            _staticProductId = IAPProduct.None;
            if(Enum.TryParse<IAPProduct>(productID, out var config))
            {
                _staticProductId = config;
                enabled = true;
            }
        }

        /// <summary>
        /// Without a server connection, the click shows a localized error popup and the event is
        /// not raised.
        /// </summary>
        public void OnButtonClicked()
        {
            if (!PlayFabManager.HasServerConnection)
            {
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(GenericManager<TranslationService>.Instance.Get(LocalizationKey.NoServerConnection.ToString()), 2.5f);
                return;
            }
            PurchaseButtonClickedField.Invoke(ProductId);
        }

        public void Show(bool state)
        {
            gameObject.SetActive(state);
        }

        public void SetPurchasable(bool purchasable)
        {
            _purchaseButton.interactable = purchasable;
        }

        /// <summary>
        /// Each call adds new children without destroying the earlier ones, so calling it twice
        /// duplicates the entries.
        /// </summary>
        public void Initialize(StoreProduct storeProduct, StoreType storeType, string priceText, bool purchasable, Action onPurchased = null)
        {
            StoreProduct = storeProduct;
            _onPurchased = onPurchased;

            if (_productPrice != null)
            {
                _productPrice.text = priceText; ;
            }

            if (_purchaseButton != null)
            {
               _purchaseButton.interactable = purchasable;
            }

            StoreData storeData = GenericManager<ProductManager>.Instance.StoreData;
            
            // A static id overrides the passed product for the text and the timer lookup, while
            // the child lists below still come from the passed StoreProduct.
            if(_staticProductId != IAPProduct.None)
            {
                _storeProduct = storeData.GetStoreProduct(_staticProductId.ToString());
            }
            else
            {
                _storeProduct = storeProduct;
            }
            
            // These early returns leave the name, description and children unset when neither an
            // active timed bundle nor an active event is found.
            if (!_storeProduct.HasEventId)
            {
                _timedBundleInfo = storeData.GetActiveTimedBundle(_storeProduct.GetId());
                if (_timedBundleInfo == null)
                {
                    return;
                }
            }
            else
            {
                gameEvent = GenericManager<EventManager>.Instance.GetActiveEvent();
                if(gameEvent == null)
                {
                    return;
                }
            }

            if (_productName != null)
            {
                _productName.text = GenericManager<TranslationService>.Instance.Get(_storeProduct.GetNameLocalizationKey());
            }

            if(_description != null)
            {
                _description.text = GenericManager<TranslationService>.Instance.Get(_storeProduct.GetDescriptionLocalizationKey());
            }

            // Add a prefab for each quantity
            for (int i = 0; i < StoreProduct.Resources.Count; i++)
            {
                StoreResource storeResource = StoreProduct.Resources[i];
                int quantity = storeResource.GetQuantity(storeType);
                Sprite resourceSprite = KingdomDataStore.GetResourceIcon(storeResource.CurrencyType);

                // Resources get no tier frame; passing null makes the child disable its frame
                // holder.
                Sprite itemTierFrame = null;


                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(quantity, resourceSprite, itemTierFrame);
            }

            for (int i = 0; i < StoreProduct.Avatars.Count; i++)
            {
                StoreAvatar storeAvatar = StoreProduct.Avatars[i];
                Sprite avatarSprite = KingdomDataStore.AvatarDataByType(storeAvatar.Avatar).AvatarImageUI;
               
                // Avatars and island themes always use the tier 3 frame and quantity 0, and a
                // quantity of 0 hides the child's quantity text.
                Sprite itemTierFrame = GetItemTierSprite(3);

                
                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(0, avatarSprite, itemTierFrame);
                bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(LocalizationKey.AvatarSelectLabel));
                bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(storeAvatar.GetLocalizationKey()));
            }

            for (int i = 0; i < StoreProduct.IslandThemes.Count; i++)
            {
                StoreIslandTheme storeTheme = StoreProduct.IslandThemes[i];
                Sprite themeSprite = GenericManager<PlayerManager>.Instance.GetThemeData(storeTheme.IslandTheme).ThemeIconSprite;

                Sprite itemTierFrame = GetItemTierSprite(3);

                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(0, themeSprite, itemTierFrame);
                bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(LocalizationKey.IslandThemeLabel));
                bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(storeTheme.GetLocalizationKey()));
            }

            // Add a prefab for each quantity
            for (int i = 0; i < StoreProduct.Items.Count; i++)
            {
                StoreItem storeItem = StoreProduct.Items[i];
                int quantity = storeItem.GetQuantity(storeType);
                Sprite itemSprite = ItemDataStore.Reference.GetItemSprite(storeItem, false);

                Sprite itemTierFrame = GetItemTierSprite(storeItem.Tier);

                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(quantity, itemSprite, itemTierFrame);
            }

            // The child's Initialize disables both currency sub-views, so SetStoreProduct and
            // Enabled(true) must come after it. A label or name stays hidden when its key is None.
            for (int i = 0; i < StoreProduct.HardCurrencyProducts.Count; i++) 
            {
                HardCurrencyProductInfo prod = StoreProduct.HardCurrencyProducts[i];
                Sprite itemSprite = prod.Sprite;

                Sprite itemTierFrame = GetItemTierSprite(prod.Tier);

                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(0, itemSprite, itemTierFrame, _onPurchased);
                if(prod.LabelLocalizationKey != LocalizationKey.None)
                {
                    bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(prod.LabelLocalizationKey));
                }

                if (prod.NameLocalizationKey != LocalizationKey.None)
                {
                    bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(prod.NameLocalizationKey));
                }

                bundleProduct.SetStoreProduct(prod);
                bundleProduct.HCStoreProduct.Enabled(true);

            }

            // Follows the hard currency path above but enables the soft currency sub-view instead.
            for (int i = 0; i < StoreProduct.SoftCurrencyProducts.Count; i++)
            {
                SoftCurrencyProductInfo prod = StoreProduct.SoftCurrencyProducts[i];
                Sprite itemSprite = prod.Sprite;

                Sprite itemTierFrame = GetItemTierSprite(prod.Tier);

                BundleProductUIController bundleProduct = CreateBundleProduct();
                bundleProduct.Initialize(0, itemSprite, itemTierFrame, _onPurchased);
                if (prod.LabelLocalizationKey != LocalizationKey.None)
                {
                    bundleProduct.SetLabel(GenericManager<TranslationService>.Instance.Get(prod.LabelLocalizationKey));
                }

                if (prod.NameLocalizationKey != LocalizationKey.None)
                {
                    bundleProduct.SetName(GenericManager<TranslationService>.Instance.Get(prod.NameLocalizationKey));
                }

                bundleProduct.SetStoreProduct(prod);
                bundleProduct.SCStoreProduct.Enabled(true);
            }

        }

        /// <summary>
        /// Instantiate with a parent adds the copy as the last child, so entries appear in creation
        /// order: resources, avatars, themes, items, hard currency and then soft currency.
        /// </summary>
        private BundleProductUIController CreateBundleProduct()
        {
            BundleProductUIController bundleProduct = Instantiate(_bundleProductPrefab, _bundleProductParent);
            _bundleProductUiControllers.Add(bundleProduct);

            return bundleProduct;
        }
        /// <summary>
        /// There is no bounds check, so a tier outside the array throws IndexOutOfRangeException.
        /// </summary>
        private Sprite GetItemTierSprite(int tier)
        {
            return _tierFrames[tier];
        }
    }
}
