// Stands in for the PlayFab SDK's shared pieces: PlayFabSettings, the authentication context,
// PlayFabError / PlayFabErrorCode, PlayFab.SharedModels, PlayFab.Json.JsonObject, and the
// namespaces PlayFab.DataModels / PlayFab.EconomyModels (the game only names them in usings).
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace PlayFab
{
    public class PlayFabAuthenticationContext
    {
        public string ClientSessionTicket;
        public string PlayFabId;

        public bool IsClientLoggedIn()
        {
            return !string.IsNullOrEmpty(ClientSessionTicket);
        }

        public void ForgetAllCredentials()
        {
            ClientSessionTicket = null;
            PlayFabId = null;
        }
    }

    public static class PlayFabSettings
    {
        public static PlayFabAuthenticationContext staticPlayer = new PlayFabAuthenticationContext();
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        Unknown = 1,
        ConnectionError = 2,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        LinkedAccountAlreadyClaimed = 1012,
        ReceiptAlreadyUsed = 1020,
        InvalidReceipt = 1021,
        InvalidVirtualCurrency = 1056,
        InsufficientFunds = 1059,
        NotAuthenticated = 1074,
        NameNotAvailable = 1058,
        CatalogNotConfigured = 1118,
        CouponCodeNotFound = 1137,
        CouponAlreadyRedeemed = 1140,
        DeviceAlreadyLinked = 1151,
        ReceiptCancelled = 1166,
        LinkedDeviceAlreadyClaimed = 1192,
        CloudScriptNotFound = 1257,
        ExpiredAuthToken = 1301,
        LinkedIdentifierAlreadyClaimed = 1339,
        EntityTokenExpired = 1346
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public override string ToString()
        {
            return GenerateErrorReport();
        }

        public string GenerateErrorReport()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ApiEndpoint))
            {
                sb.Append(ApiEndpoint).Append(": ");
            }
            sb.Append(ErrorMessage);
            if (ErrorDetails != null)
            {
                foreach (var pair in ErrorDetails)
                {
                    sb.Append('\n').Append(pair.Key).Append(": ").Append(string.Join(", ", pair.Value));
                }
            }
            return sb.ToString();
        }
    }
}

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
    }
}

namespace PlayFab.Json
{
    /// <summary>A JSON object as CloudScript results arrive: a dictionary whose ToString is its JSON text.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}

// The game names these namespaces by a using only.
namespace PlayFab.DataModels
{
    public class EntityKey { }
}

namespace PlayFab.EconomyModels
{
    public class GetItemsRequest { }
}
