/*
 * Drives a purchase button priced in gold. Initialize stores the price, description, product id
 * and the caller's success and fail callbacks, writes the price label and colours it by whether
 * the player can afford it. Nothing runs until Initialize has been called. After that, Update
 * recolours the label only when the player's gold count changes. A press checks the server
 * connection, then either opens the shared confirmation popup, which receives the callbacks, or
 * reports that gold is short and sends the player toward the store.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class SoftCurrencySpendingComponent : MonoBehaviour
	{
		[SerializeField] private Button _purchaseButton;
		[SerializeField] private TextMeshProUGUI _buttonText;
		[SerializeField] private Color _notEnoughSoftCurrencyColor;
		[SerializeField] private Color _enoughSoftCurrencyColor;

		public int Cost { get; private set; }

		/// <summary>
		/// Starts at -1 so the first Update after Initialize refreshes the colour, unless the gold
		/// count is itself -1.
		/// </summary>
		private int _currentSoftCurrencyCount = -1;
		private bool _updateUi;

		private Action OnPurchaseSuccess;
		private Action<CurrencyPurchaseFailReason> OnPurchaseFail;
		private PaymentConfirmationPopup _confirmPopup;
		private string _productType;
		private string _purchaseDescription;
		private ErrorMessagePopup _errorMessagePopup;

		private bool _initialized = false;

		public void Initialize( PaymentConfirmationPopup confirmPopup, ErrorMessagePopup errorMessagePopup, int cost, Action onPurchaseSuccess, Action<CurrencyPurchaseFailReason> onPurchaseFail, string sourceId, string purchaseDescription )
		{
			_confirmPopup = confirmPopup;
			_purchaseDescription = purchaseDescription;

			Cost = cost;
			// Writes an inline TextMeshPro sprite tag followed by the cost.
			_buttonText.text = $"<sprite=30> {cost}";

			OnPurchaseSuccess = onPurchaseSuccess;
			OnPurchaseFail = onPurchaseFail;
			_productType = sourceId;

			// Asks the server for a fresh balance. The colour set just below still uses the local
			// resource check, and Update follows any later change in the player's gold.
			GenericManager<PlayFabManager>.Instance.FetchVirtualCurrencyBalance();

			_errorMessagePopup = errorMessagePopup;

			_buttonText.color = GenericManager<ResourceManager>.Instance.HasEnoughResource( ResourceType.Gold, Cost ) ? _enoughSoftCurrencyColor : _notEnoughSoftCurrencyColor;
			_initialized = true;
		}

		private void OnEnable()
		{
			_purchaseButton.onClick.AddListener( Pressed );
		}

		private void OnDestroy()
		{
			_purchaseButton.onClick.RemoveListener( Pressed );
		}

		private void Update()
		{
			if( !_initialized )
				return;

			_updateUi = _currentSoftCurrencyCount != GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold;
			if( !_updateUi )
				return;

			_currentSoftCurrencyCount = GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold;
			_updateUi = false;
			_buttonText.color = GenericManager<ResourceManager>.Instance.HasEnoughResource( ResourceType.Gold, Cost ) ? _enoughSoftCurrencyColor : _notEnoughSoftCurrencyColor;
		}

		private void Pressed()
		{
			if( !_initialized )
				return;

			if( !PlayFabManager.HasServerConnection )
			{
				_errorMessagePopup.ShowPopup( LocalizationKey.NoServerConnection, 2.5f );
				return;
			}

			if( GenericManager<ResourceManager>.Instance.HasEnoughResource( ResourceType.Gold, Cost ) )
			{
				var msg = string.Format( GenericManager<TranslationService>.Instance.Get( LocalizationKey.ConfirmPurchaseDescription ), _purchaseDescription );
				// Cost is passed negated. The spend and both callbacks are left to the popup, so
				// this method never calls them itself.
				_confirmPopup.Show( 0, -Cost, 0, OnPurchaseSuccess, OnPurchaseFail, _productType, msg, "" );
				return;
			}

			GenericManager<AnalyticsManager>.Instance.SendAnalyticsInsufficientSoftCurrencyPressed( _productType );
			_errorMessagePopup.ShowPopup( LocalizationKey.NotEnoughSoftCurrency, 2.5f );

			// Redirects only from states other than Store. The next state is set first, and
			// GoToStore runs through Invoke 0.05 seconds later rather than at once.
			if( GenericManager<StateManager>.Instance.CurrentState != GameState.Store )
			{
				GenericManager<StateManager>.Instance.ChangeNextState( NextGameState.ToKingdom );
				KingdomStateManager.Instance.Invoke( nameof( KingdomStateManager.GoToStore ), 0.05f );
			}
		}

		/// <summary>
		/// Toggling enabled pauses or resumes Update's recolouring. The button stays visible,
		/// because Show controls that separately.
		/// </summary>
		public void Enabled( bool value )
		{
			enabled = value;
		}

		public void Show( bool value )
		{
			_purchaseButton.gameObject.SetActive( value );
		}
	}
}
