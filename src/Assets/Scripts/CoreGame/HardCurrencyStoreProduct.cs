/*
 * Represents one store item bought with hard currency. Initialize copies the amount, inventory id
 * and product kind from the product info and shows an "x<amount>" label. It then configures the
 * spending component with the item's cost, its translated name, the owned flag and this class's
 * purchase callbacks. Once payment is confirmed, MakePurchase grants the reward chosen by the
 * product kind: room blocks, decorations, an island theme or an avatar. It then records unique
 * purchases in the PlayFab inventory and calls the owner's onPurchased callback. Show and Enabled
 * forward visibility and enabled state to the spending component.
 */
using System;
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class HardCurrencyStoreProduct : MonoBehaviour
    {
        [SerializeField] private HardCurrencySpendingComponent _hardCurrencySpending;
        [SerializeField] private TextMeshProUGUI _amountText;

        /// <summary>
        /// Public, but Initialize overwrites it with productInfo.Product, so the value set in the
        /// inspector does not survive initialization.
        /// </summary>
        public HCPurchasableProduct HCPurchasableProduct;

        private PaymentConfirmationPopup _confirmPopup;
        private int _amount;
        private string _inventoryItemId;
        private HardCurrencyProductInfo _productInfo;
        /// <summary>
        /// Set by Initialize and invoked only at the end of MakePurchase, after a reward has been
        /// granted without an exception.
        /// </summary>
        public Action _onPurchased;

        public void Initialize(HardCurrencyProductInfo productInfo, bool owned, string inventoryItemId, Action onPurchased)
        {
            _productInfo = productInfo;
            _amount = productInfo.Amount;
            _inventoryItemId = inventoryItemId;
            _confirmPopup = PopupManager.Instance.PaymentConfirmationPopup;
            _onPurchased = onPurchased;

            // The amount label is optional; an Amount of 5 shows "x5".
            if (_amountText != null)
                _amountText.text = "x" + _amount;

            // Has to be assigned before InitializeSpendingComponent, because its enum name becomes
            // the spending component's source id.
            HCPurchasableProduct = productInfo.Product;
            InitializeSpendingComponent(owned);
        }


        private void InitializeSpendingComponent(bool owned)
        {
            // The translated item name becomes the purchase description shown in the confirmation
            // popup.
            string itemName = TranslationService.Instance.Get(_productInfo.NameLocalizationKey);
            // The inventory item id and owned flag are forwarded, so an owned item shows as owned
            // and its button is disabled.
            _hardCurrencySpending.Initialize(_confirmPopup, PopupManager.Instance.ErrorMessagePopup, _productInfo.HardCurrencyCost, MakePurchase, PurchaseFailed, HCPurchasableProduct.ToString(), itemName, _inventoryItemId, owned);
        }


        public void MakePurchase()
        {
            switch (HCPurchasableProduct)
            {
                // None only logs a warning. It still reaches the unique-purchase step and the
                // onPurchased callback below.
                case HCPurchasableProduct.None:
                    Debug.LogWarning($"Purchased {HCPurchasableProduct} hard currency product. This does not do anything. Was this intended?");
                    break;
                #region Blocks
                // Block cases add _amount room blocks of the matching BlockMaterial. The count
                // comes from the product info, not from the digit in the product name, so
                // WoodBlock5 grants whatever Amount the info holds.
                case HCPurchasableProduct.WoodBlock5:
                    InventoryManager.Instance.AddRoomBlock(_amount, BlockMaterial.WoodT1);
                    break;
                case HCPurchasableProduct.StoneBlock3:
                    InventoryManager.Instance.AddRoomBlock(_amount, BlockMaterial.StoneT1);
                    break;
                case HCPurchasableProduct.IronBlock1:
                    InventoryManager.Instance.AddRoomBlock(_amount, BlockMaterial.IronT1);
                    break;
                case HCPurchasableProduct.CrystalBlock1:
                    InventoryManager.Instance.AddRoomBlock(_amount, BlockMaterial.CrystalT1);
                    break;
                #endregion





                #region DecorationT1
                // Decoration cases call AddDecoration with _amount, a constant 1 and the matching
                // Decoration. The mapping is fixed by this switch and not by name: for example,
                // DecorationChristmasTorch maps to Decoration.ChristmasTorch1.
                case HCPurchasableProduct.DecorationBanner1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Banner1);
                    break;
                case HCPurchasableProduct.DecorationBanner2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Banner2);
                    break;
                case HCPurchasableProduct.DecorationBanner3:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Banner3);
                    break;
                case HCPurchasableProduct.DecorationBanner4:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Banner4);
                    break;
                case HCPurchasableProduct.DecorationStatue1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Statue1);
                    break;
                case HCPurchasableProduct.DecorationStatue2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Statue2);
                    break;
                case HCPurchasableProduct.DecorationVines1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Vines1);
                    break;
                case HCPurchasableProduct.DecorationVines2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Vines2);
                    break;
                case HCPurchasableProduct.DecorationWindow1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window1);
                    break;
                case HCPurchasableProduct.DecorationWindow2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window2);
                    break;
                case HCPurchasableProduct.DecorationWindow3:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window3);
                    break;
                case HCPurchasableProduct.DecorationWindow4:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window4);
                    break;
                case HCPurchasableProduct.DecorationWindow5:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window5);
                    break;
                case HCPurchasableProduct.DecorationWindow6:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window6);
                    break;
                case HCPurchasableProduct.DecorationWindow7:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window7);
                    break;
                case HCPurchasableProduct.DecorationWindow8:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window8);
                    break;
                case HCPurchasableProduct.DecorationWindow9:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window9);
                    break;
                case HCPurchasableProduct.DecorationWindow10:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window10);
                    break;
                case HCPurchasableProduct.DecorationWindow11:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Window11);
                    break;
                #endregion

                // Seasonal decorations follow the same AddDecoration pattern as the region above.
                case HCPurchasableProduct.DecorationHalloweenPumpkins1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.HalloweenPumpkins1);
                    break;
                case HCPurchasableProduct.DecorationHalloweenPumpkins2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.HalloweenPumpkins2);
                    break;
                case HCPurchasableProduct.DecorationHalloweenSpiderweb1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.HalloweenSpiderweb1);
                    break;


                #region Themes
                // Theme cases ignore _amount; the theme is added and applied in one call.
                case HCPurchasableProduct.IslandWinterTheme:
                    PlayerManager.Instance.AddThemeAndApply(IslandTheme.Winter);
                    break;
                case HCPurchasableProduct.IslandAutumnTheme:
                    PlayerManager.Instance.AddThemeAndApply(IslandTheme.Autumn);
                    break;
                #endregion

                // Avatar cases ignore _amount. The avatar is added through the unique add and then
                // applied right away, so buying one also equips it.
                case HCPurchasableProduct.AvatarHalloween1:
                    PlayerManager.Instance.UniqueAddAvatar(AvatarType.Halloween1);
                    PlayerManager.Instance.ApplyAvatar(AvatarType.Halloween1);
                    break;
                case HCPurchasableProduct.AvatarHalloween2:
                    PlayerManager.Instance.UniqueAddAvatar(AvatarType.Halloween2);
                    PlayerManager.Instance.ApplyAvatar(AvatarType.Halloween2);
                    break;
                // These decorations keep the AddDecoration(_amount, 1, ...) pattern, and several
                // map to a Decoration whose name has a "1" suffix.
                case HCPurchasableProduct.DecorationChristmasBanner1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.ChristmasBanner1);
                    break;
                case HCPurchasableProduct.DecorationChristmasTorch:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.ChristmasTorch1);
                    break;
                case HCPurchasableProduct.DecorationChristmasStar:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.ChristmasStar1);
                    break;
                // Same add-then-apply pattern as the Halloween avatars.
                case HCPurchasableProduct.AvatarHoodedQueen1:
                    PlayerManager.Instance.UniqueAddAvatar(AvatarType.HoodedQueen1);
                    PlayerManager.Instance.ApplyAvatar(AvatarType.HoodedQueen1);
                    break;
                case HCPurchasableProduct.AvatarYoungKing1:
                    PlayerManager.Instance.UniqueAddAvatar(AvatarType.YoungKing1);
                    PlayerManager.Instance.ApplyAvatar(AvatarType.YoungKing1);
                    break;
                case HCPurchasableProduct.DecorationStakes1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Stakes1);
                    break;
                case HCPurchasableProduct.DecorationShields1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Shields1);
                    break;
                case HCPurchasableProduct.DecorationGoldGargoyle:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.GoldGargoyle);
                    break;
                case HCPurchasableProduct.DecorationTwinStatues1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.TwinStatues1);
                    break;
                case HCPurchasableProduct.DecorationWings1:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Wings1);
                    break;
                case HCPurchasableProduct.DecorationWings2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.Wings2);
                    break;
                
                case HCPurchasableProduct.DecorationCircleOrnament:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.CircleOrnament);
                    break;
                case HCPurchasableProduct.DecorationChristmasBanner2:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.ChristmasBanner2);
                    break;
                case HCPurchasableProduct.DecorationChristmasWreath:
                    InventoryManager.Instance.AddDecoration(_amount, 1, Decoration.ChristmasWreath1);
                    break;




                // Any product kind without a case throws, so a new HCPurchasableProduct needs a
                // case here. The throw happens before the inventory step and the callback, so
                // neither of them runs.
                default:
                    throw new Exception($"No handling implemented for hard currency product with {HCPurchasableProduct}");
            }

            // Only unique purchases linked to an IAP product are recorded. The IAP product is
            // converted to its id through the purchase handler, and that id is added to the
            // PlayFab inventory.
            if (_productInfo.UniquePurchase && _productInfo.UniqueIAPProduct != IAPProduct.None)
            {
                string id = ProductManager.Instance.PurchaseHandler.GetIAPProductId(_productInfo.UniqueIAPProduct);
                PlayFabManager.Instance.AddToInventory(id);
            }

            // Invoked last, after both the reward and any inventory entry.
            _onPurchased?.Invoke();
        }


        public void PurchaseFailed(CurrencyPurchaseFailReason reason)
        {
            // A user cancellation is silent; any other reason shows the generic purchase error.
            if (reason == CurrencyPurchaseFailReason.UserCancelled) return;
            PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.CouldNotCompletePurchase);
        }

        public void Show(bool value)
        {
            // Affects only the spending component's button, not this object.
            _hardCurrencySpending.Show(value);
        }

        public void Enabled(bool value)
        {
            // Disables both this component and the spending component; the latter also stops
            // reacting to clicks.
            enabled = value;
            _hardCurrencySpending.Enabled(value);
        }

        public void ShowText(bool value)
        {
            enabled = value;
            // Has the same effect as Enabled.
            _hardCurrencySpending.Enabled(value);
        }
    }
}
