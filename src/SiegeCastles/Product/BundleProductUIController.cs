/*
 * Renders one entry inside a bundle: icon, optional tier frame, quantity, label, name and offer
 * texts, plus optional hard or soft currency purchase sub-views. Initialize resets every optional
 * part to hidden, and callers then turn on what they need with SetLabel, SetName, SetOffer or
 * SetStoreProduct. For a hard currency offer, it checks ownership and checks again after each
 * purchase before forwarding the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace SiegeCastles
{
    public class BundleProductUIController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _quantityText;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Image _tierFrameHolder;
        [SerializeField]
        private TextMeshProUGUI _LabelText,_NameText, _OfferText;
        public HardCurrencyStoreProduct HCStoreProduct;
        public SoftCurrencyStoreProduct SCStoreProduct;

        private HardCurrencyProductInfo _hCProductInfo;
        private Action _onPurchased;
        /// <summary>
        /// A quantity of 250 shows "+250", while 0 deactivates the quantity object and nothing here
        /// activates it again. Both currency sub-views must be assigned, because they are disabled
        /// without a null check.
        /// </summary>
        public void Initialize(int quantity, Sprite sprite, Sprite tierFrame, Action onPurchased = null)
        {
            if (_quantityText != null)
            {
                Debug.Log("quantity : " + quantity);
                if (quantity == 0)
                    _quantityText.gameObject.SetActive(false);
                else
                    _quantityText.text = $"+{quantity}";
            }

            _image.sprite = sprite;

            if (_tierFrameHolder != null)
            {
                if (tierFrame == null)
                    _tierFrameHolder.enabled = false;
                else
                {
                    _tierFrameHolder.enabled = true;
                    _tierFrameHolder.sprite = tierFrame;
                }
            }
            if(_LabelText != null)
            {
                _LabelText.enabled = false;
            }
            if (_NameText != null)
            {
                _NameText.enabled = false;
            }
            if (_OfferText != null)
            {
                _OfferText.enabled = false;
            }
            HCStoreProduct.Enabled(false);
            SCStoreProduct.Enabled(false);
            _onPurchased = onPurchased;
        }

        /// <summary>
        /// Unlike SetLabel and SetName, this needs both text fields to be assigned.
        /// </summary>
        public void InitAvatar(string label, string name)
        {
            _LabelText.text = label;
            _NameText.text = name;
            _LabelText.enabled = true;
            _NameText.enabled = true;

        }
        public void SetLabel(string label)
        {
            if (_LabelText != null)
            { 
                _LabelText.text = label;
                _LabelText.enabled = true;
            }

        }
        public void SetName(string name)
        {
            if(_NameText != null)
            {
                _NameText.text = name;
                _NameText.enabled = true;
            }
        }
        public void SetOffer(string name)
        {
            if (_OfferText != null)
            {
                _OfferText.text = name;
                _OfferText.enabled = true;
            }
        }

        /// <summary>
        /// An offer without a unique IAP product passes an empty id and counts as not purchased,
        /// while a unique offer that is already owned is hidden.
        /// </summary>
        public void SetStoreProduct(HardCurrencyProductInfo hCProductInfo)
        {
            bool purchased = false;
            string id="";
            _hCProductInfo = hCProductInfo;
            if (_hCProductInfo.UniqueIAPProduct != IAPProduct.None)
            {
                id = GenericManager<ProductManager>.Instance.PurchaseHandler.GetIAPProductId(_hCProductInfo.UniqueIAPProduct);
                purchased = GenericManager<ProductManager>.Instance.HasPurchasedItem(id);
            }
            HCStoreProduct.Initialize(_hCProductInfo, purchased, id , OnPurchased);
            HCStoreProduct.Show(!purchased);
        }

        /// <summary>
        /// No ownership check here; the soft currency sub-view is only initialized.
        /// </summary>
        public void SetStoreProduct(SoftCurrencyProductInfo _sCProductInfo)
        {
            SCStoreProduct.Initialize(_sCProductInfo);
        }

        private void RefreshProducts()
        {
            SetStoreProduct(_hCProductInfo);
        }

        /// <summary>
        /// Runs after a hard currency purchase: it reads ownership again so the offer hides, then
        /// calls the bundle's callback if one was given.
        /// </summary>
        public void OnPurchased()
        {
            RefreshProducts();

            if(_onPurchased != null)
            {
                _onPurchased();
            }
        }
    }
}
