/*
 * Ties the iOS device ID and a Game Center identity to one PlayFab account, storing the Game
 * Center identity as a PlayFab custom ID taken from SocialManager.AuthenticationId. Login signs in
 * by device ID. If the social service is authenticated and the account has no custom ID, it links
 * one. An already-claimed error opens a popup where the player keeps the device account, switches
 * to the account owning the custom ID (linking this device to it), or declines. The flows report
 * through HandleResponse. ValidateReceipt sends the App Store receipt payload to PlayFab.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityUtilities;
using PlayFab.SharedModels;

namespace SiegeCastles
{
	public class PlayFabPlatformiOS : PlayFabPlatform
	{
		/// <summary>
		/// Logs in with the authentication id as custom ID, creating the account if needed, then
		/// links this device ID to it. A failed device link is only logged, and the login result
		/// still goes to the callback.
		/// </summary>
		private void SocialLoginWithDeviceLink(Action<PlayFabResponse<LoginResult>> callback = null,
			bool forceLink = false)
		{
			Debug.Log("Using social login");
			PlayFabClientAPI.LoginWithCustomID(
				new LoginWithCustomIDRequest
				{
					CreateAccount = true,
					CustomId = GenericManager<SocialManager>.Instance.AuthenticationId,
					InfoRequestParameters = _infoRequestParameters
				},
				result =>
				{
					Debug.Log("Social login success");
					LinkDevice(innerResult =>
					{
						if (!innerResult.Success) Debug.LogError("Couldn't link device. Error: " + innerResult.Error.GenerateErrorReport());
						HandleResponse(result, null, callback);
					}, forceLink);
				},
				error =>
				{
					Debug.Log("Social login fail");
					HandleResponse<LoginResult>(null, error, callback);
				});
		}

		/// <summary>
		/// Same three-way popup as Android, labelled for Game Center, reusing the current
		/// authentication id in each branch. Analytics is sent right after the choice, before the
		/// follow-up calls finish.
		/// </summary>
		protected void ResolveAccountConflict(Action<PlayFabResponse<LoginResult>> callback,
			LoginResult validLoginResponse)
		{
			GenericManager<PopupManager>.Instance.SocialLoginOptionPopup.Show(
				LocalizationKey.GameCenter,
				option =>
				{
					switch (option)
					{
						case SocialLoginConfirmationOption.UseLocal:
						{
							// Keep the device account: force the custom ID link onto it. The link
							// result is ignored and the device login is returned.
							LinkSocial(socialLinkResult =>
							{
								HandleResponse(validLoginResponse, null, callback);
							}, true);
							break;
						}
						case SocialLoginConfirmationOption.UseExistingAccount:
						{
							// Switch to the account that owns the custom ID, force-linking this
							// device to it. On success the local save is replaced by the cloud
							// copy after the callback runs.
							SocialLoginWithDeviceLink(socialLoginResult =>
							{
								if (socialLoginResult.Success)
								{
									HandleResponse(socialLoginResult.Data, null, callback);

									// Since we logged in with the existing account, we just completely override everything
									GenericManager<SaveLoadManager>.Instance.OverrideLocalWithCloud();
								}
								else
								{
									HandleResponse<LoginResult>(null, socialLoginResult.Error, callback);
								}
							}, true);
							break;
						}
						case SocialLoginConfirmationOption.Decline:
						{
							// Decline leaves the custom ID on the other account and keeps the
							// device login.
							HandleResponse(validLoginResponse, null, callback);
							break;
						}
						default:
							throw new ArgumentOutOfRangeException("option", option, null);
					}

					GenericManager<AnalyticsManager>.Instance.SendAnalyticsSocialLogin(option);
				});
		}

		/// <summary>
		/// Any non-empty custom ID on the account counts as an existing Game Center link. A null
		/// anywhere in the chain gives false, and the check depends on GetUserAccountInfo being
		/// requested.
		/// </summary>
		private bool UsesGameCenterPlatform(LoginResult result)
		{
			UserCustomIdInfo customInfo = result?.InfoResultPayload?.AccountInfo?.CustomIdInfo;
			return customInfo != null && !string.IsNullOrEmpty(customInfo.CustomId);
		}

		/// <summary>
		/// Linking is tried only with an active social session and no custom ID on the account. If
		/// the link is refused as already claimed and forceLink is false, the popup decides. Any
		/// other failure is dropped, and the device login is returned as success.
		/// </summary>
		private void DeviceLoginWithSocialLink(Action<PlayFabResponse<LoginResult>> callback = null,
			bool forceLink = false)
		{
			PlayFabClientAPI.LoginWithIOSDeviceID(
				new LoginWithIOSDeviceIDRequest
				{
					CreateAccount = true,
					DeviceId = SystemInfo.deviceUniqueIdentifier,
					InfoRequestParameters = _infoRequestParameters
				},
				loginResult =>
				{
					bool usesGameCenterPlatform = UsesGameCenterPlatform(loginResult);
					if (!GenericManager<SocialManager>.Instance.IsAuthenticated || usesGameCenterPlatform)
					{
						Debug.Log(string.Format("Social platform: {0}, Has been linked to game center: {1}",
							GenericManager<SocialManager>.Instance.IsAuthenticated, 
							usesGameCenterPlatform));
						HandleResponse(loginResult, null, callback);
					}
					else
					{
						LinkSocial(socialLinkResult =>
						{
							if (socialLinkResult.Success)
							{
								HandleResponse(loginResult, null, callback);
							}
							else
							{
								PlayFabErrorCode errorCode = socialLinkResult.Error.Error;
								if (IsAlreadyLinked(errorCode) && !forceLink) ResolveAccountConflict(callback, loginResult);
								else HandleResponse(loginResult, null, callback);
							}
						}, forceLink);
					}
				},
				error =>
				{
					HandleResponse<LoginResult>(null, error, callback);
				});
		}

		public override void Login(Action<PlayFabResponse<LoginResult>> callback = null)
		{
			DeviceLoginWithSocialLink(callback);
		}

		/// <summary>
		/// Guarded like LinkSocial. With forceLink set, the iOS device ID can be taken from another
		/// account and given to the one now logged in.
		/// </summary>
		private void LinkDevice(Action<PlayFabResponse<PlayFabResultCommon>> callback = null,
			bool forceLink = false)
		{
			if (!GenericManager<SocialManager>.Instance.IsAuthenticated ||
				!GenericManager<PlayFabManager>.Instance.IsLoggedIn)
			{
				HandleResponse<PlayFabResultCommon>(null,
					new PlayFabError
					{
						ApiEndpoint = "LinkSocial",
						Error = PlayFabErrorCode.Unknown,
						ErrorMessage = "Unable to link device as user is not not logged in or authenticated to social account"
					},
					callback);
				return;
			}

			PlayFabClientAPI.LinkIOSDeviceID(
				new LinkIOSDeviceIDRequest
				{
					DeviceId = SystemInfo.deviceUniqueIdentifier,
					ForceLink = forceLink
				},
				result =>
				{
					Debug.Log("Successfully linked device");
					HandleResponse(result, null, callback);
				},
				error =>
				{
					Debug.Log("Unsuccessfully linked device");
					HandleResponse<PlayFabResultCommon>(null, error, callback);
				});
		}

		/// <summary>
		/// Links SocialManager.AuthenticationId as the account's custom ID. Without a social
		/// session or a PlayFab login, the callback gets a synthetic Unknown error and no request
		/// is made.
		/// </summary>
		public override void LinkSocial(Action<PlayFabResponse<PlayFabResultCommon>> callback = null,
			bool forceLink = false)
		{
			if (!GenericManager<SocialManager>.Instance.IsAuthenticated ||
				!GenericManager<PlayFabManager>.Instance.IsLoggedIn)
			{
				HandleResponse<PlayFabResultCommon>(null,
					new PlayFabError
					{
						ApiEndpoint = "LinkSocial",
						Error = PlayFabErrorCode.Unknown,
						ErrorMessage = "Unable to link social account as it is not authenticated or the player is not logged in"
					},
					callback);
				return;
			}

			var authId = GenericManager<SocialManager>.Instance.AuthenticationId;
			Debug.Log("Attempting to link social account to PlayFab account");
			PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest
			{
				CustomId = authId, ForceLink = forceLink
			}, result =>
			{
				Debug.Log("Successfully linked social account");
				HandleResponse(result, null, callback);
			}, error =>
			{
				Debug.Log("Unsuccessful linking of social account. Error: " + error.GenerateErrorReport());
				HandleResponse<PlayFabResultCommon>(null, error, callback);
			});
		}

		/// <summary>
		/// The Unity IAP receipt is parsed as JSON, and its Payload string is sent as ReceiptData.
		/// A receipt with no Payload key throws KeyNotFoundException before any request. The price
		/// is the localized price times 100 cast to int, so 0.99 becomes 99.
		/// </summary>
		public override void ValidateReceipt(Product product, Action<PlayFabResponse<bool>> callback = null)
		{
			Dictionary<string, object> iosReceipt = UnityEngine.UDP.Common.MiniJSON.MiniJsonExtensions.HashtableFromJson(product.receipt);
			PlayFabClientAPI.ValidateIOSReceipt(
				new ValidateIOSReceiptRequest
				{
					CurrencyCode = product.metadata.isoCurrencyCode,
					PurchasePrice = (int)(product.metadata.localizedPrice * 100),
					ReceiptData = (string)iosReceipt["Payload"]
				},
				result =>
				{
					HandleResponse(true, null, callback);
				},
				error =>
				{
					HandleResponse(false, error, callback);
				});
		}

		public PlayFabPlatformiOS(PlayFabManager manager = null)
		{
			_manager = manager;
		}
	}
}
