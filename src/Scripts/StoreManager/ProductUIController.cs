/*
 * Binds one store product's name, price and owned quantity to TextMeshPro labels and a purchase
 * button, and turns button clicks into a UnityEvent that carries the product id as a string. The
 * id comes from the inspector-set IAPProduct enum, or from the dynamic id field when that enum is
 * None. A click is passed on to listeners only while there is a server connection; otherwise an
 * error popup is shown for 2.5 seconds.
 */
namespace SiegeCastles
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityUtilities;

    /// <summary>
    /// Serializable so that Unity can show the event in the inspector and save listeners wired
    /// there.
    /// </summary>
    [System.Serializable]
    public class PurchaseButtonClicked : UnityEngine.Events.UnityEvent<string>
    {

    }

    public class ProductUIController : MonoBehaviour
    {
        #region Inspector fields
        [UnityEngine.SerializeField] private TextMeshProUGUI _quantityText = default;
        [UnityEngine.SerializeField] private TextMeshProUGUI _productPrice = default;
        [UnityEngine.SerializeField] private TextMeshProUGUI _productName = default;
        [UnityEngine.SerializeField] private Button _purchaseButton = default;
        [UnityEngine.SerializeField] private IAPProduct _staticProductId = default;
        [UnityEngine.SerializeField] private PurchaseButtonClicked PurchaseButtonClickedField = new PurchaseButtonClicked();

        public PurchaseButtonClicked PurchaseButtonClicked => PurchaseButtonClickedField;
        #endregion
        #region Public
        private string _dynamicProductId = default;

        /// <summary>
        /// The static enum takes priority: any value other than None ignores _dynamicProductId, and
        /// its enum name becomes the id string.
        /// </summary>
        public string ProductId => _staticProductId == IAPProduct.None ? _dynamicProductId : _staticProductId.ToString();

        public void Initialize(string nameText, string priceText, int quantity, bool isPurchasable)
        {
            _productName.text = nameText;
            _productPrice.text = priceText;
            _quantityText.text = quantity.ToString();
            _purchaseButton.interactable = isPurchasable;
        }

        public void SetToDefault(string nameText, string priceText)
        {
            // Shows a quantity of 0 and makes the button non-interactable.
            Initialize(nameText, priceText, 0, false);
        }

        public void SetPurchasable(bool isPurchasable)
        {
            _purchaseButton.interactable = isPurchasable;
        }

        public void OnButtonClicked()
        {
            // Listeners never see a click while offline, so purchase flows hooked to this event
            // can count on the connection check having passed.
            if (!PlayFabManager.HasServerConnection)
            {
                PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection, 2.5f);
            }
            else
            {
                PurchaseButtonClickedField.Invoke(ProductId);
            }
        }
        #endregion

    }
}
