// Stands in for PlayFab.PlayFabClientAPI, the PlayFab client SDK entry point: the calls the game makes,
// with their real signatures. Each call is answered by the in-process PlayFabStandInServer and its
// callback arrives on a later frame (Engine.Post), as from the network.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine.StandIn;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabSettings.staticPlayer.IsClientLoggedIn();
        }

        // ---- login ----

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithCustomID", request, resultCallback, errorCallback,
                () => PlayFabStandInServer.Login(PlayFabStandInServer.LoginKind.CustomId, request.CustomId, request.CreateAccount, request.InfoRequestParameters));
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithAndroidDeviceID", request, resultCallback, errorCallback,
                () => PlayFabStandInServer.Login(PlayFabStandInServer.LoginKind.AndroidDevice, request.AndroidDeviceId, request.CreateAccount, request.InfoRequestParameters));
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithIOSDeviceID", request, resultCallback, errorCallback,
                () => PlayFabStandInServer.Login(PlayFabStandInServer.LoginKind.IosDevice, request.DeviceId, request.CreateAccount, request.InfoRequestParameters));
        }

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithGoogleAccount", request, resultCallback, errorCallback,
                () => PlayFabStandInServer.Login(PlayFabStandInServer.LoginKind.Google, request.ServerAuthCode, request.CreateAccount, request.InfoRequestParameters));
        }

        private static void Login(string endpoint, PlayFabRequestCommon request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, Func<LoginResult> work)
        {
            Send(endpoint, request, work, result =>
            {
                // The SDK keeps the session of the answer it received.
                var player = PlayFabSettings.staticPlayer;
                player.ClientSessionTicket = result.SessionTicket;
                player.PlayFabId = result.PlayFabId;
                resultCallback?.Invoke(result);
            }, errorCallback);
        }

        // ---- links ----

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LinkAndroidDeviceID", request, () =>
            {
                PlayFabStandInServer.Link(PlayFabStandInServer.LoginKind.AndroidDevice, request.AndroidDeviceId, request.ForceLink);
                return new LinkAndroidDeviceIDResult();
            }, resultCallback, errorCallback);
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LinkIOSDeviceID", request, () =>
            {
                PlayFabStandInServer.Link(PlayFabStandInServer.LoginKind.IosDevice, request.DeviceId, request.ForceLink);
                return new LinkIOSDeviceIDResult();
            }, resultCallback, errorCallback);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LinkCustomID", request, () =>
            {
                PlayFabStandInServer.Link(PlayFabStandInServer.LoginKind.CustomId, request.CustomId, request.ForceLink);
                return new LinkCustomIDResult();
            }, resultCallback, errorCallback);
        }

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LinkGoogleAccount", request, () =>
            {
                PlayFabStandInServer.Link(PlayFabStandInServer.LoginKind.Google, request.ServerAuthCode, request.ForceLink);
                return new LinkGoogleAccountResult();
            }, resultCallback, errorCallback);
        }

        // ---- account, profile, data ----

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetAccountInfo", request, () => PlayFabStandInServer.GetAccountInfo(request), resultCallback, errorCallback);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPlayerCombinedInfo", request, () => PlayFabStandInServer.GetPlayerCombinedInfo(request), resultCallback, errorCallback);
        }

        public static void GetPlayerTags(GetPlayerTagsRequest request, Action<GetPlayerTagsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPlayerTags", request, () => PlayFabStandInServer.GetPlayerTags(request), resultCallback, errorCallback);
        }

        public static void GetPlayerSegments(GetPlayerSegmentsRequest request, Action<GetPlayerSegmentsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPlayerSegments", request, PlayFabStandInServer.GetPlayerSegments, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UpdateUserTitleDisplayName", request, () => PlayFabStandInServer.UpdateDisplayName(request), resultCallback, errorCallback);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/WritePlayerEvent", request, () => PlayFabStandInServer.WritePlayerEvent(request), resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetTitleData", request, () =>
            {
                PlayFabStandInServer.RequireLogin();
                return new GetTitleDataResult { Data = PlayFabStandInServer.GetTitleData(request.Keys) };
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetUserData", request, () => PlayFabStandInServer.GetUserData(request), resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UpdateUserData", request, () => PlayFabStandInServer.UpdateUserData(request), resultCallback, errorCallback);
        }

        // ---- economy ----

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/AddUserVirtualCurrency", request,
                () => PlayFabStandInServer.ModifyVirtualCurrency(request.VirtualCurrency, request.Amount, false), resultCallback, errorCallback);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/SubtractUserVirtualCurrency", request,
                () => PlayFabStandInServer.ModifyVirtualCurrency(request.VirtualCurrency, request.Amount, true, request.CustomTags), resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetUserInventory", request, PlayFabStandInServer.GetUserInventory, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetCatalogItems", request, () => PlayFabStandInServer.GetCatalogItems(request), resultCallback, errorCallback);
        }

        public static void RedeemCoupon(RedeemCouponRequest request, Action<RedeemCouponResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/RedeemCoupon", request, () => PlayFabStandInServer.RedeemCoupon(request), resultCallback, errorCallback);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ValidateGooglePlayPurchase", request, () =>
            {
                PlayFabStandInServer.ValidateReceipt(request.ReceiptJson);
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ValidateIOSReceipt", request, () =>
            {
                PlayFabStandInServer.ValidateReceipt(request.ReceiptData);
                return new ValidateIOSReceiptResult();
            }, resultCallback, errorCallback);
        }

        // ---- CloudScript ----

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ExecuteCloudScript", request, () => PlayFabStandInServer.ExecuteCloudScript(request), resultCallback, errorCallback);
        }

        // ---- transport ----

        /// <summary>Runs the call on the stand-in server now and delivers its answer or its error on the next frame.</summary>
        private static void Send<TResult>(string endpoint, PlayFabRequestCommon request, Func<TResult> work,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback) where TResult : PlayFabResultCommon
        {
            TResult result = null;
            PlayFabError error = null;
            if (request == null)
            {
                error = MakeError(endpoint, PlayFabErrorCode.InvalidParams, "Invalid input parameters: the request is null", 400);
            }
            else
            {
                try
                {
                    result = work();
                }
                catch (StandInServerException e)
                {
                    error = MakeError(endpoint, e.Code, e.Message, e.HttpCode);
                }
                catch (Exception e)
                {
                    // A fault of the stand-in server reaches the game as a server error, and is logged.
                    UnityEngine.Debug.LogError($"PlayFab stand-in: {endpoint} failed: {e}");
                    error = MakeError(endpoint, PlayFabErrorCode.Unknown, "Internal server error: " + e.Message, 500);
                }
            }

            Engine.Post(() =>
            {
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            });
        }

        private static PlayFabError MakeError(string endpoint, PlayFabErrorCode code, string message, int httpCode)
        {
            return new PlayFabError
            {
                ApiEndpoint = endpoint,
                Error = code,
                ErrorMessage = message,
                HttpCode = httpCode,
                HttpStatus = httpCode == 401 ? "Unauthorized" : httpCode == 404 ? "NotFound" : httpCode == 500 ? "InternalServerError" : "BadRequest"
            };
        }
    }
}
