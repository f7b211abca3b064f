/*
 * Runs a purchase button that spends hard currency. Initialize stores the cost, button text,
 * callbacks and popups, then marks the component ready. Update recolors the text whenever the
 * player's gem count changes, and while the confirmation popup is open it refreshes that popup's
 * description about once a second. Pressed runs several guards and fetches the server balance
 * behind a blocking loading popup. It then either opens the payment confirmation or sends the
 * player to the store. The popup's success and fail callbacks clear the refresh flag and forward
 * to the owner's callbacks.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class HardCurrencySpendingComponent : MonoBehaviour
    {
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private TextMeshProUGUI _buttonText;

        [SerializeField] private Color _notEnoughHardCurrencyColor;
        [SerializeField] private Color _enoughHardCurrencyColor;

        [SerializeField] private bool _disableGlyphs;

        private int _cost;
        private bool _owned;
        private bool _updateUi;

        private Action OnPurchaseSuccess;
        private Action<CurrencyPurchaseFailReason> OnPurchaseFail;

        private PaymentConfirmationPopup _confirmPopup;
        private string _productType;
        private string _inventoryItemId;

        /// <summary>
        /// True from the moment the confirmation popup opens until either of its callbacks fires;
        /// it gates the per-second popup refresh in Update.
        /// </summary>
        private bool _shouldUpdatePopupText;
        private DateTime _shouldNextUpdate;

        private string _purchaseDescription;
        /// <summary>
        /// Starts at -1 so the first Update after Initialize differs from the real gem count and
        /// triggers a recolor.
        /// </summary>
        private int _currentHardCurrencyCount = -1;
        private ErrorMessagePopup _errorMessagePopup;

        private bool _initialized;

        public void Initialize(PaymentConfirmationPopup confirmPopup, ErrorMessagePopup errorMessagePopup, int cost, Action onPurchaseSuccess, Action<CurrencyPurchaseFailReason> onPurchaseFail, string sourceId, string purchaseDescription, string inventoryItemId = "", bool owned = false)
        {
            _confirmPopup = confirmPopup;
            _purchaseDescription = purchaseDescription;
            _cost = cost;
            _inventoryItemId = inventoryItemId;
            // Picks the button text. A cost of 50 shows "50" when glyphs are disabled,
            // "<sprite=31> 50" when not owned, and otherwise is left to SetOwned.
            if (_disableGlyphs)
            {
                SetText(cost.ToString());
            }
            else if (!owned)
            {
                SetText($"<sprite=31> {cost}");
            }

            // SetOwned acts only when the value is true, so passing false just clears the flag and
            // does not restore the button image or enable it.
            SetOwned(owned);
            OnPurchaseSuccess = onPurchaseSuccess;
            OnPurchaseFail = onPurchaseFail;
            _productType = sourceId;
            _errorMessagePopup = errorMessagePopup;

            UpdatePurchaseTextColor();

            // Both Update and Pressed check this flag, so nothing happens before the first
            // Initialize.
            _initialized = true;
        }


        private void OnEnable()
        {
            // Adding the listener on enable and removing it on disable keeps one listener per
            // active period, and a disabled component ignores clicks.
            _purchaseButton.onClick.AddListener(Pressed);
        }

        private void OnDisable()
        {
            _purchaseButton.onClick.RemoveListener(Pressed);
        }

        private void Update()
        {
            if (!_initialized) return;
            _updateUi = _currentHardCurrencyCount != PlayerManager.Instance.PlayerResourceData.Gems;
            if (_updateUi)
            {
                _currentHardCurrencyCount = PlayerManager.Instance.PlayerResourceData.Gems;
                _updateUi = false;

                UpdatePurchaseTextColor();
            }

            DateTime currentTime = TimeManager.GetCurrentTime();
            // Throttle: after a refresh at time t, the next can happen only once the current time
            // reaches t + 1 second, and only while the popup is open.
            if (!_shouldUpdatePopupText || currentTime < _shouldNextUpdate) return;
            _shouldNextUpdate = currentTime.AddSeconds(1);
            // The cost is passed as a negative amount, the same as the initial Show in Pressed.
            _confirmPopup.UpdateValues(-_cost, 0, 0, string.Format(TranslationService.Instance.Get(LocalizationKey.ConfirmPurchaseDescription), _purchaseDescription));
        }

        private void UpdatePurchaseTextColor()
        {
            // The "HC" balance decides the color, and owned items always use the enough color.
            _buttonText.color = PlayFabManager.Instance.HasEnoughCurrency("HC", _cost) || _owned ? _enoughHardCurrencyColor : _notEnoughHardCurrencyColor;
        }

        public void SetOwned(bool value)
        {
            _owned = value;
            if (_owned)
            {
                SetText(TranslationService.Instance.Get(LocalizationKey.Owned));
                _purchaseButton.image.enabled = false;
                _purchaseButton.enabled = false;
            }
        }

        public void SetText(string text)
        {
            _buttonText.enabled = false;
            _buttonText.text = text;
            _buttonText.enabled = true;
        }

        private void Pressed()
        {
            if (_owned) return;

            if (!_initialized)
            {
                return;
            }

            if (!PlayFabManager.HasServerConnection)
            {
                _errorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection);
                return;
            }

            // An unresolved negative hard-currency change means a spend is still pending, so a
            // second purchase is refused until it resolves.
            if (PlayerManager.Instance.PlayerResourceData.NotResolvedHardCurrencyChanges.Any(change => change.Amount < 0))
            {
                _errorMessagePopup.ShowPopup(LocalizationKey.AlreadyProcessingPurchase);
                return;
            }

            PopupManager.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.Loading);
            // The balance is fetched from the server first, so the affordability check uses fresh
            // data. The loading popup closes whatever the result, and on failure nothing else
            // happens.
            PlayFabManager.Instance.FetchVirtualCurrencyBalance(playFabResponse =>
            {
                PopupManager.Instance.ScreenBlockingLoadingPopup.ClosePopup();
                if (playFabResponse.Success)
                {
                    if (ResourceManager.Instance.HasEnoughHardCurrency(_cost))
                    {
                        _shouldUpdatePopupText = true;
                        string description = string.Format(TranslationService.Instance.Get(LocalizationKey.ConfirmPurchaseDescription), _purchaseDescription);
                        // Each callback clears _shouldUpdatePopupText before forwarding, so Update
                        // stops rewriting the popup once it resolves.
                        _confirmPopup.Show(-_cost, 0, 0, () =>
                        {
                            _shouldUpdatePopupText = false;
                            OnPurchaseSuccess?.Invoke();
                        }, reason =>
                        {
                            _shouldUpdatePopupText = false;
                            OnPurchaseFail?.Invoke(reason);
                        }, _productType, description, _inventoryItemId);
                    }
                    else
                    {
                        AnalyticsManager.Instance.SendAnalyticsInsufficientHardCurrencyPressed(_productType);
                        PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NotEnoughHardCurrency);
                        // After the error, the player is sent to the store unless they are already
                        // there.
                        if (StateManager.Instance.CurrentState != GameState.Store)
                        {
                            KingdomStateManager.Instance.GoToStore();
                        }
                    }
                }
            });
        }

        public void Enabled(bool value)
        {
            // Disabling stops Update and, through OnDisable, removes the click listener.
            enabled = value;
        }

        public void ShowText(bool value)
        {
            enabled = value;
        }

        public void Show(bool value)
        {
            // Only hides or shows the button's object; component state and callbacks stay as they
            // were.
            _purchaseButton.gameObject.SetActive(value);
        }
    }
}
