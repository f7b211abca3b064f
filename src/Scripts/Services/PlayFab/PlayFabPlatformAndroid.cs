/*
 * Ties the Android device ID and a Google account to one PlayFab account. Login first signs in by
 * device ID. If the social service is authenticated and the account has no Google ID yet, it links
 * Google. A link refused as already claimed opens a popup where the player keeps the device
 * account, switches to the account that owns Google (linking this device to it), or declines. The
 * flows end in HandleResponse with the LoginResult to use. ValidateReceipt unpacks the Unity IAP
 * Google receipt and asks PlayFab to validate it.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityUtilities;
using PlayFab.SharedModels;

namespace SiegeCastles
{
	public class PlayFabPlatformAndroid : PlayFabPlatform
	{
		private LoginResult _currentLoginResult;

		/// <summary>
		/// Logs in with the Google server auth code, creating a PlayFab account if none exists,
		/// then links this device ID to that account. A failed device link is only logged, and the
		/// callback still receives the Google login result. A login failure passes the error with
		/// null data.
		/// </summary>
		private void SocialLoginWithDeviceLink(Action<PlayFabResponse<LoginResult>> callback = null,
			bool forceLink = false)
		{
			Debug.Log("Using social login");
			PlayFabClientAPI.LoginWithGoogleAccount(
				new LoginWithGoogleAccountRequest
				{
					CreateAccount = true,
					ServerAuthCode = GenericManager<SocialManager>.Instance.AuthenticationId,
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
		/// validLoginResponse is the device login the player is currently on. The analytics event
		/// is sent as soon as an option is picked, before the asynchronous follow-up calls finish.
		/// An unknown option throws inside the popup callback, and no analytics event is sent for
		/// it.
		/// </summary>
		protected void ResolveAccountConflict(Action<PlayFabResponse<LoginResult>> callback,
			LoginResult validLoginResponse)
		{
			Debug.Log("Attempting to resolve account conflict");
			GenericManager<PopupManager>.Instance.SocialLoginOptionPopup.Show(
				LocalizationKey.GooglePlayGames,
				option =>
				{
					switch (option)
					{
						case SocialLoginConfirmationOption.UseLocal:
						{
							// Keep the device account: request a new auth id, then force the
							// Google link onto this account. The link result is ignored and the
							// device login is returned.
							GenericManager<SocialManager>.Instance.RequestNewAuthenticationId(_ =>
							{
								LinkSocial(socialLinkResult =>
								{
									HandleResponse(validLoginResponse, null, callback);
								}, true);
							});
							break;
						}
						case SocialLoginConfirmationOption.UseExistingAccount:
						{
							// Switch accounts: with a new auth id, log in through Google and force
							// the device link, so this device now opens the Google-owned account.
							GenericManager<SocialManager>.Instance.RequestNewAuthenticationId(_ =>
							{
								SocialLoginWithDeviceLink(socialLoginResult =>
								{
									if (socialLoginResult.Success)
									{
										// The callback runs first, and only then is the local save
										// replaced by the cloud copy.
										HandleResponse(socialLoginResult.Data, null, callback);

										// Since we logged in with the existing account, we just completely override everything
										GenericManager<SaveLoadManager>.Instance.OverrideLocalWithCloud();
									}
									else
									{
										HandleResponse<LoginResult>(null, socialLoginResult.Error, callback);
									}
								}, true);
							});
							break;
						}
						case SocialLoginConfirmationOption.Decline:
						{
							// Decline: the auth id is still refreshed, with no callback, and the
							// player stays on the device account while Google stays with the other
							// account.
							GenericManager<SocialManager>.Instance.RequestNewAuthenticationId(null);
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
		/// Returns true only when the payload has account info with a non-empty Google ID, which
		/// depends on GetUserAccountInfo being requested. A null anywhere in the chain gives false.
		/// </summary>
		private bool UsesGooglePlatform(LoginResult result)
		{
			UserGoogleInfo googleInfo = result?.InfoResultPayload?.AccountInfo?.GoogleInfo;
			return googleInfo != null && !string.IsNullOrEmpty(googleInfo.GoogleId);
		}

		/// <summary>
		/// Example: a fresh install with Google signed in gets a new device account.
		/// LinkGoogleAccount then fails as already claimed if Google belongs to another account,
		/// and because forceLink is false the conflict popup opens. Any other link failure is
		/// dropped, and the device login is still returned as success.
		/// </summary>
		private void DeviceLoginWithSocialLink(Action<PlayFabResponse<LoginResult>> callback = null,
			bool forceLink = false)
		{
			Debug.Log("Device login with social link");
			PlayFabClientAPI.LoginWithAndroidDeviceID(
				new LoginWithAndroidDeviceIDRequest
				{
					CreateAccount = true,
					AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
					InfoRequestParameters = _infoRequestParameters
				},
				loginResult =>
				{
					bool usesGooglePlatform = UsesGooglePlatform(loginResult);
					Debug.Log("Device login success");
					// No linking is tried without a social session, or when Google is already on
					// this account.
					if (!GenericManager<SocialManager>.Instance.IsAuthenticated || usesGooglePlatform)
					{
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
					Debug.Log("Device login fail");
					HandleResponse<LoginResult>(null, error, callback);
				});
		}

		/// <summary>
		/// Always starts the device-first flow with forceLink false, so conflicts reach the popup.
		/// </summary>
		public override void Login(Action<PlayFabResponse<LoginResult>> callback = null)
		{
			DeviceLoginWithSocialLink(callback);
		}

		/// <summary>
		/// Needs both a social session and PlayFabManager.IsLoggedIn. Otherwise the callback gets a
		/// synthetic Unknown error and no request is made. force maps to ForceLink, which lets the
		/// device ID be taken from another account.
		/// </summary>
		private void LinkDevice(Action<PlayFabResponse<PlayFabResultCommon>> callback = null,
			bool force = false)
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

			PlayFabClientAPI.LinkAndroidDeviceID(
				new LinkAndroidDeviceIDRequest
				{
					AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
					ForceLink = force
				},
				result =>
				{
					Debug.Log("Successfully linked device");
					HandleResponse(result, null, callback);
				},
				error =>
				{
					Debug.Log(string.Format("Unsuccessfully linked device {0}. Error: {1} {2}",
						SystemInfo.deviceUniqueIdentifier,
						error.Error,
						error.GenerateErrorReport()));
					HandleResponse<PlayFabResultCommon>(null, error, callback);
				});
		}

		/// <summary>
		/// Links the Google account behind the current server auth code to the logged-in PlayFab
		/// account, using the same guard as LinkDevice. A failure reaches the callback as the
		/// PlayFab error, whose code DeviceLoginWithSocialLink checks with IsAlreadyLinked.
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
			PlayFabClientAPI.LinkGoogleAccount(new LinkGoogleAccountRequest
			{
				ServerAuthCode = authId, ForceLink = forceLink
			}, result =>
			{
				Debug.Log("Successfully linked social account");
				HandleResponse(result, null, callback);
			}, error =>
			{
				Debug.Log("Unsuccessful linking of social account. Error: " + error.Error + " " +
						  error.GenerateErrorReport());
				HandleResponse<PlayFabResultCommon>(null, error, callback);
			});
		}

		/// <summary>
		/// Sends the inner purchase JSON and its signature, with currency and price. PurchasePrice
		/// is the localized price times 100 cast to uint, so 4.99 becomes 499 and 4.995 truncates
		/// to 499. The callback gets true with no error on success, or false with the PlayFab error
		/// on failure.
		/// </summary>
		public override void ValidateReceipt(Product product, Action<PlayFabResponse<bool>> callback = null)
		{
			var googlePurchase = GooglePurchase.FromJson(product.receipt);
			PlayFabClientAPI.ValidateGooglePlayPurchase(
				new ValidateGooglePlayPurchaseRequest
				{
					CurrencyCode = product.metadata.isoCurrencyCode,
					PurchasePrice = (uint)(product.metadata.localizedPrice * 100),
					ReceiptJson = googlePurchase.PayloadData.json,
					Signature = googlePurchase.PayloadData.signature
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

		/// <summary>
		/// The base constructor runs first with its default null manager, then _manager is set
		/// here.
		/// </summary>
		public PlayFabPlatformAndroid(PlayFabManager manager = null)
		{
			_manager = manager;
		}

		/// <summary>
		/// Fields of the innermost purchase JSON, filled by JsonUtility by matching field names.
		/// </summary>
		private class JsonData
		{
			public string orderId;
			public string packageName;
			public string productId;
			public long purchaseTime;
			public int purchaseState;
			public string purchaseToken;
		}

		/// <summary>
		/// Holds json and signature. json is itself a JSON string, so FromJson parses it a second
		/// time into JsonData.
		/// </summary>
		private class PayloadData
		{
			public JsonData JsonData;
			public string signature;
			public string json;

			public static PayloadData FromJson(string json)
			{
				var payloadData = JsonUtility.FromJson<PayloadData>(json);
				payloadData.JsonData = JsonUtility.FromJson<JsonData>(payloadData.json);

				return payloadData;
			}
		}

		private class GooglePurchase
		{
			public PayloadData PayloadData;
			public string Store;
			public string TransactionID;
			public string Payload;

			/// <summary>
			/// The receipt nests JSON inside string fields: the outer object's Payload string is
			/// parsed into PayloadData, which parses its own json string in turn.
			/// </summary>
			public static GooglePurchase FromJson(string json)
			{
				var sampleGooglePlayPayload = JsonUtility.FromJson<GooglePurchase>(json);
				sampleGooglePlayPayload.PayloadData = PayloadData.FromJson(sampleGooglePlayPayload.Payload);

				return sampleGooglePlayPayload;
			}
		}
	}
}
