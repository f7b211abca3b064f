// Stands in for PlayFab.ClientModels: the request/result classes of the PlayFab client API that the
// game uses, with the real names and the fields the game reads or writes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    // ---- account and profile ----

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetCharacterInventories;
        public bool GetCharacterList;
        public bool GetPlayerProfile;
        public bool GetPlayerStatistics;
        public bool GetTitleData;
        public bool GetUserAccountInfo;
        public bool GetUserData;
        public bool GetUserInventory;
        public bool GetUserReadOnlyData;
        public bool GetUserVirtualCurrency;
        public PlayerProfileViewConstraints ProfileConstraints;
        public List<string> TitleDataKeys;
        public List<string> UserDataKeys;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowTags;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class UserAccountInfo
    {
        public DateTime Created;
        public UserCustomIdInfo CustomIdInfo;
        public UserGoogleInfo GoogleInfo;
        public string PlayFabId;
        public UserTitleInfo TitleInfo;
    }

    public class UserCustomIdInfo
    {
        public string CustomId;
    }

    public class UserGoogleInfo
    {
        public string GoogleId;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
        public List<TagModel> Tags;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class TreatmentAssignment
    {
        public List<Variable> Variables;
    }

    public class Variable
    {
        public string Name;
        public string Value;
    }

    // ---- login ----

    public class LoginResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
        public string PlayFabId;
        public string SessionTicket;
        public TreatmentAssignment TreatmentAssignment;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string DeviceId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGoogleAccountRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string ServerAuthCode;
    }

    // ---- links ----

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon
    {
    }

    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceId;
        public bool? ForceLink;
    }

    public class LinkIOSDeviceIDResult : PlayFabResultCommon
    {
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class LinkGoogleAccountRequest : PlayFabRequestCommon
    {
        public bool? ForceLink;
        public string ServerAuthCode;
    }

    public class LinkGoogleAccountResult : PlayFabResultCommon
    {
    }

    // ---- player data ----

    public enum UserDataPermission
    {
        Private,
        Public
    }

    public class UserDataRecord
    {
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
        public string Value;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public uint? IfChangedFromDataVersion;
        public List<string> Keys;
        public string PlayFabId;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string PlayFabId;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string TitleDisplayName;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class GetPlayerTagsRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
    }

    public class GetPlayerTagsResult : PlayFabResultCommon
    {
        public List<string> Tags;
    }

    public class GetPlayerSegmentsRequest : PlayFabRequestCommon
    {
    }

    public class GetPlayerSegmentsResult : PlayFabResultCommon
    {
        public List<GetSegmentResult> Segments;
    }

    public class GetSegmentResult
    {
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public Dictionary<string, object> Body;
        public string EventName;
        public DateTime? Timestamp;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
    }

    // ---- economy ----

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public int Amount;
        public string VirtualCurrency;
    }

    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public int Amount;
        public Dictionary<string, string> CustomTags;
        public string VirtualCurrency;
    }

    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
    {
        public int Balance;
        public string VirtualCurrency;
    }

    public class ItemInstance
    {
        public string ItemId;
        public int? RemainingUses;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
    }

    public class CatalogItem
    {
        public CatalogItemBundleInfo Bundle;
        public CatalogItemConsumableInfo Consumable;
        public string CustomData;
        public bool IsStackable;
        public string ItemId;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class RedeemCouponRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string CouponCode;
    }

    public class RedeemCouponResult : PlayFabResultCommon
    {
        public List<ItemInstance> GrantedItems;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon
    {
    }

    // ---- CloudScript ----

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
    }
}
