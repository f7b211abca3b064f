/*
 * Turns a chest product into a hard-currency purchase button. Initialize stores the product info
 * and shows the chest visual and translated label for one of four chest classes. It then builds a
 * description and hands the cost and two callbacks to a shared spending component. After the
 * player confirms payment, that component calls MakePurchase, which passes the matching chest
 * index and the product info on to the chest view. Initialize has to run before any purchase,
 * because MakePurchase reads _productInfo.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class HardCurrencyChestProduct : MonoBehaviour
    {
        [SerializeField] private HardCurrencySpendingComponent _hardCurrencySpending;
        [SerializeField] private TextMeshProUGUI _label;
        /// <summary>
        /// Visuals indexed by chest class, with Class1..Class4 mapping to indices 0..3 in both
        /// Initialize and MakePurchase.
        /// </summary>
        [SerializeField] private GameObject[] _chests;

        public ChestProduct ChestProduct;

        private ChestProductInfo _productInfo;
        private string _description;

        public void Initialize(ChestProductInfo productInfo)
        {
            _productInfo = productInfo;

            // Every chest is hidden first, so a repeated Initialize leaves only the newly chosen
            // one visible.
            foreach (GameObject go in _chests) go.SetActive(false);
            int chestIndex = 0;
            switch (ChestProduct)
            {
                case ChestProduct.Class1:
                    _label.text = TranslationService.Instance.Get(_productInfo.Label);
                    chestIndex = 0;
                    break;
                case ChestProduct.Class2:
                    _label.text = TranslationService.Instance.Get(_productInfo.Label);
                    chestIndex = 1;
                    break;
                case ChestProduct.Class3:
                    _label.text = TranslationService.Instance.Get(_productInfo.Label);
                    chestIndex = 2;
                    break;
                case ChestProduct.Class4:
                    _label.text = TranslationService.Instance.Get(_productInfo.Label);
                    chestIndex = 3;
                    break;
            }

            // Bounds guard: if fewer chest objects are assigned than the index needs, none is
            // shown and initialization still goes on.
            if (_chests.Length > chestIndex)
            {
                _chests[chestIndex].SetActive(true);
            }

            _description = TranslationService.Instance.Get(LocalizationKey.ResourceChestPoints);
            // The description has the form "<label> <translated chest points text>" and reuses the
            // label just set above, so it must come after the switch.
            _description = _label.text + " " + _description;
            // Runs last because it passes both _description and _productInfo.Cost to the spending
            // component.
            InitializeSpendingComponent();
        }

        private void InitializeSpendingComponent()
        {
            // Without a spending component the chest still displays, but no purchase can be made.
            if (_hardCurrencySpending == null) return;

            PaymentConfirmationPopup paymentConfirmationPopup = PopupManager.Instance.PaymentConfirmationPopup;
            // The enum name, for example "Class2", becomes the source id the spending component
            // passes to the confirmation popup and to analytics.
            _hardCurrencySpending.Initialize(paymentConfirmationPopup, PopupManager.Instance.ErrorMessagePopup, _productInfo.Cost, MakePurchase, PurchaseFailed, ChestProduct.ToString(), _description);

        }


        /// <summary>
        /// Callback run by the spending component once payment is confirmed; the index it passes
        /// must stay in step with the _chests index chosen in Initialize.
        /// </summary>
        public void MakePurchase()
        {
            switch (ChestProduct)
            {
                case ChestProduct.Class1:
                    ChestViewManager.Instance.Chest.Purchase(0, _productInfo);
                    break;
                case ChestProduct.Class2:
                    ChestViewManager.Instance.Chest.Purchase(1, _productInfo);
                    break;
                case ChestProduct.Class3:
                    ChestViewManager.Instance.Chest.Purchase(2, _productInfo);
                    break;
                case ChestProduct.Class4:
                    ChestViewManager.Instance.Chest.Purchase(3, _productInfo);
                    break;
                default:
                    throw new System.Exception($"No handling implemented for chest product with {ChestProduct}");
            }
        }


        public void PurchaseFailed(CurrencyPurchaseFailReason reason)
        {
            // A user cancellation closes quietly, while any other failure reason shows the generic
            // purchase error.
            if (reason == CurrencyPurchaseFailReason.UserCancelled) return;
            PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.CouldNotCompletePurchase);
        }
    }
}
