/*
 * Shows a purchase confirmation priced in up to three currencies (hard, soft and scrap) and
 * reports the result to callbacks supplied by the caller. Show must run first, because it stores
 * the costs, callbacks, product type and item id that Confirm and Cancel read later. On confirm, a
 * hard cost is charged through the server in asynchronous steps: refresh the balance, check it,
 * then subtract. Only after that does the private Confirm(bool) apply the soft and scrap amounts
 * locally. Close clears the costs and callbacks and hides the popup, and a screen-blocking loading
 * popup covers each server step.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
	public class PaymentConfirmationPopup : MonoBehaviour
	{
		/// <summary>
		/// Body text of the popup, written by both Show and UpdateValues.
		/// </summary>
		[SerializeField] private TextMeshProUGUI _confirmText;

		/// <summary>
		/// A zero cost means that currency is not part of this purchase: its row is hidden and its
		/// analytics and charge are skipped. Close resets all three to zero.
		/// </summary>
		private int _hcCost;
		private int _scCost;
		private int _srCost;

		/// <summary>
		/// Close sets both callbacks to null, so after closing neither is invoked again until Show
		/// supplies new ones.
		/// </summary>
		private Action _onPurchaseSuccess;
		private Action<CurrencyPurchaseFailReason> _onPurchaseFailure;

		private string _productType;
		private string _inventoryItemId;

		public Button ConfirmButton;
		public PlayAdOnRematch RematchAdScript;

		public Action OnShowPopup;
		public Action OnHidePopup;

		public PaymentConfirmationItem _hCItem;
		public PaymentConfirmationItem _sCItem;
		public PaymentConfirmationItem _sRItem;

		private void Awake()
		{
			// Registers this popup in the UI master's popup list once per instance.
			UIMasterController.Instance.PopupPanels.Add(gameObject);
		}

		private void OnEnable()
		{
			// While the first tutorial flag is 1, a tutorial finger points at the confirm button.
			// Cancel does nothing in that state, so confirming is the only way out.
			if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				StartCoroutine(GenericManager<TutorialKingdomManagerFirstTime>.Instance.ActivateTutorialFingerDelayed(ConfirmButton.GetComponent<RectTransform>(), AnimationParameters.ActivateTap.ToString(), GenericManager<PopupManager>.Instance.PopupCamera, Vector3.one, 0.05f));
			}
		}

		/// <summary>
		/// Costs are applied first, which toggles the rows and sends a "shown" analytics event for
		/// each non-zero cost. State is stored next, then OnShowPopup is raised, and activating the
		/// object last triggers OnEnable. Example: Show(50, 0, 0, ...) shows only the hard currency
		/// row and sends one event.
		/// </summary>
		public void Show(int hcCost, int scCost, int srCost, Action onPurchaseSuccess, Action<CurrencyPurchaseFailReason> onPurchaseFailure, string productType, string confirmText, string inventoryItemId, bool payableByAd = false)
		{
			// Pay-by-ad is turned off first and turned on again only when payableByAd is true.
			EnablePayByAd(false);

			if (SetHC(hcCost))
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsHardCurrencyConfirmationShown(productType);
			}

			if (SetSC(scCost))
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsSoftCurrencyConfirmationShown(productType);
			}

			if (SetSR(srCost))
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsScrapCurrencyConfirmationShown(productType);
			}

			_onPurchaseSuccess = onPurchaseSuccess;
			_onPurchaseFailure = onPurchaseFailure;

			_productType = productType;

			_confirmText.text = confirmText;

			_inventoryItemId = inventoryItemId;

			OnShowPopup?.Invoke();

			if (payableByAd)
			{
				EnablePayByAd(true);
			}

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Refreshes the costs and text of an open popup without sending analytics or replacing the
		/// callbacks.
		/// </summary>
		public void UpdateValues(int hcCost, int scCost, int srCost, string confirmText)
		{
			SetHC(hcCost);

			SetSC(scCost);

			SetSR(srCost);

			_confirmText.text = confirmText;
		}

		/// <summary>
		/// Stores the cost, shows the row only when the cost is non-zero, writes the amount, and
		/// returns whether the currency is in use. SetSC and SetSR follow the same pattern.
		/// </summary>
		private bool SetHC(int value)
		{
			_hcCost = value;

			SetActive(_hCItem.gameObject, _hcCost != 0);

			if (_hcCost != 0)
			{
				_hCItem.SetCost(_hcCost);

				return true;
			}

			return false;
		}

		private bool SetSC(int value)
		{
			_scCost = value;

			SetActive(_sCItem.gameObject, _scCost != 0);

			if (_scCost != 0)
			{
				_sCItem.SetCost(_scCost);

				return true;
			}

			return false;
		}

		private bool SetSR(int value)
		{
			_srCost = value;

			SetActive(_sRItem.gameObject, _srCost != 0);

			if (_srCost != 0)
			{
				_sRItem.SetCost(_srCost);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Calls SetActive only when the state actually changes. The parameter hides the
		/// component's own gameObject property.
		/// </summary>
		private void SetActive(GameObject gameObject, bool value)
		{
			if (gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Without a server connection this shows an error and returns without invoking any
		/// callback or closing. With a hard cost, each failed step (pending spend, failed fetch,
		/// low balance, failed subtract) ends in Confirm(false). With no hard cost it goes straight
		/// to Confirm(true).
		/// </summary>
		public void Confirm()
		{
			if (!PlayFabManager.HasServerConnection)
			{
				GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection, 2.5f);
				return;
			}
			if (_hcCost != 0)
			{
				// Any unresolved negative hard-currency change blocks the purchase at once,
				// without a server call.
				if (!GenericManager<PlayerManager>.Instance.PlayerResourceData.NotResolvedHardCurrencyChanges.Any(_ => _.Amount < 0))
				{
					GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.Loading);

					GenericManager<PlayFabManager>.Instance.FetchVirtualCurrencyBalance(playFabResponse =>
					{
						// The loading popup closes at the start of the response, whatever the
						// outcome.
						GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();

						if (playFabResponse.Success == true)
						{
							if (GenericManager<ResourceManager>.Instance.HasEnoughHardCurrency(_hcCost) == true)
							{
								GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.ProcessingPurchase);

								// Both the success and failure callbacks close the processing
								// popup before continuing into Confirm(bool).
								GenericManager<ResourceManager>.Instance.SubtractHardCurrency(_hcCost, "Purchase", _productType, _inventoryItemId, () =>
								{
									GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();

									GenericManager<AnalyticsManager>.Instance.SendAnalyticsHardCurrencyConfirmationConfirmed(_productType);

									Confirm(true);
								},
								() =>
								{
									GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();

									Confirm(false);
								});
							}
							else
							{
								GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NotEnoughHardCurrency, 2.5f);
								Confirm(false);
							}
						}
						else
						{
							Confirm(false);
						}
					});
				}
				else
				{
					Confirm(false);
				}
			}
			else
			{
				Confirm(true);
			}
		}

		/// <summary>
		/// Soft is applied before scrap, and a soft failure skips scrap. Example: success true,
		/// _scCost 100, AddResource returns false, so success becomes false, scrap is skipped and
		/// the failure callback gets Failure. Close always runs last, after the callback.
		/// </summary>
		private void Confirm(bool success)
		{
			if (success == true)
			{
				if (_scCost != 0)
				{
					if (GenericManager<ResourceManager>.Instance.AddResource(ResourceType.Gold, _scCost, "Purchase", _productType, false))
					{
						GenericManager<AnalyticsManager>.Instance.SendAnalyticsSoftCurrencyConfirmationConfirmed(_productType);

						success = true;
					}
					else
					{
						success = false;
					}
				}
			}

			if (success == true)
			{
				if (_srCost != 0)
				{
					if (GenericManager<ResourceManager>.Instance.AddResource(ResourceType.Scrap, _srCost, "Purchase", _productType, false))
					{
						GenericManager<AnalyticsManager>.Instance.SendAnalyticsScrapCurrencyConfirmationConfirmed(_productType);

						success = true;
					}
					else
					{
						success = false;
					}
				}
			}

			if (success == true)
			{
				OnPurchaseSuccess();
			}
			else
			{
				OnPurchaseFailure(CurrencyPurchaseFailReason.Failure);
			}

			Close();
		}

		private void OnPurchaseFailure(CurrencyPurchaseFailReason reason)
		{
			// Along this path the reason is always Failure; UserCancelled comes only from Cancel.
			_onPurchaseFailure?.Invoke(reason);
		}

		private void OnPurchaseSuccess()
		{
			_onPurchaseSuccess?.Invoke();
		}

		public void Cancel()
		{
			// Cancelling is ignored during the first tutorial.
			if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				return;
			}

			// The failure callback runs before the declined analytics for each non-zero cost and
			// before Close clears the callbacks.
			_onPurchaseFailure?.Invoke(CurrencyPurchaseFailReason.UserCancelled);

			if (_hcCost != 0)
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsHardCurrencyConfirmationDeclined(_productType);
			}

			if (_scCost != 0)
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsSoftCurrencyConfirmationDeclined(_productType);
			}

			if (_srCost != 0)
			{
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsScrapCurrencyConfirmationDeclined(_productType);
			}

			Close();
		}

		public void Close()
		{
			// Product type and item id are not reset; the next Show overwrites them.
			_hcCost = 0;
			_scCost = 0;
			_srCost = 0;

			_onPurchaseSuccess = null;
			_onPurchaseFailure = null;

			if (OnHidePopup != null)
			{
				OnHidePopup();
			}

			gameObject.SetActive(false);
		}

		public void EnablePayByAd(bool state)
		{
		}
	}
}
