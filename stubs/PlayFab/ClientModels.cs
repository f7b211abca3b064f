// Stands in for PlayFab.ClientModels: the request/result classes of the PlayFab client API that the
// game uses, with the real names and the fields the game reads or writes (plus a few the stand-in server fills).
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
        public List<string> PlayerStatisticNames;
        public List<string> TitleDataKeys;
        public List<string> UserDataKeys;
        public List<string> UserReadOnlyDataKeys;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowBannedUntil;
        public bool ShowCreated;
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowTags;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<CharacterInventory> CharacterInventories;
        public List<CharacterResult> CharacterList;
        public PlayerProfileModel PlayerProfile;
        public List<StatisticValue> PlayerStatistics;
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class CharacterInventory
    {
        public string CharacterId;
        public List<ItemInstance> Inventory;
    }

    public class CharacterResult
    {
        public string CharacterId;
        public string CharacterName;
        public string CharacterType;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class UserAccountInfo
    {
        public DateTime Created;
        public UserCustomIdInfo CustomIdInfo;
        public UserGoogleInfo GoogleInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
        public UserIosDeviceInfo IosDeviceInfo;
        public string PlayFabId;
        public UserTitleInfo TitleInfo;
        public string Username;
    }

    public class UserCustomIdInfo
    {
        public string CustomId;
    }

    public class UserGoogleInfo
    {
        public string GoogleEmail;
        public string GoogleId;
    }

    public class UserAndroidDeviceInfo
    {
        public string AndroidDeviceId;
    }

    public class UserIosDeviceInfo
    {
        public string IosDeviceId;
    }

    public class UserTitleInfo
    {
        public DateTime Created;
        public string DisplayName;
        public DateTime? FirstLogin;
        public bool? isBanned;
        public DateTime? LastLogin;
    }

    public class PlayerProfileModel
    {
        public DateTime? Created;
        public string DisplayName;
        public DateTime? LastLogin;
        public string PlayerId;
        public string PublisherId;
        public List<TagModel> Tags;
        public string TitleId;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class TreatmentAssignment
    {
        public List<Variable> Variables;
        public List<string> Variants;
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
        public DateTime? LastLoginTime;
        public bool NewlyCreated;
        public string PlayFabId;
        public string SessionTicket;
        public TreatmentAssignment TreatmentAssignment;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string CustomId;
        public Dictionary<string, string> CustomTags;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string TitleId;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDevice;
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public Dictionary<string, string> CustomTags;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string OS;
        public string TitleId;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public Dictionary<string, string> CustomTags;
        public string DeviceId;
        public string DeviceModel;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string OS;
        public string TitleId;
    }

    public class LoginWithGoogleAccountRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public Dictionary<string, string> CustomTags;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string ServerAuthCode;
        public string TitleId;
    }

    // ---- links ----

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDevice;
        public string AndroidDeviceId;
        public Dictionary<string, string> CustomTags;
        public bool? ForceLink;
        public string OS;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon
    {
    }

    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
        public string DeviceId;
        public string DeviceModel;
        public bool? ForceLink;
        public string OS;
    }

    public class LinkIOSDeviceIDResult : PlayFabResultCommon
    {
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public Dictionary<string, string> CustomTags;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class LinkGoogleAccountRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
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
        public uint DataVersion;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
        public string OverrideLabel;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string PlayFabId;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
        public string PlayFabId;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string Email;
        public string PlayFabId;
        public string TitleDisplayName;
        public string Username;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class GetPlayerTagsRequest : PlayFabRequestCommon
    {
        public string Namespace;
        public string PlayFabId;
    }

    public class GetPlayerTagsResult : PlayFabResultCommon
    {
        public string PlayFabId;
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
        public string ABTestParent;
        public string Id;
        public string Name;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public Dictionary<string, object> Body;
        public Dictionary<string, string> CustomTags;
        public string EventName;
        public DateTime? Timestamp;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }

    // ---- economy ----

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public int Amount;
        public Dictionary<string, string> CustomTags;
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
        public int BalanceChange;
        public string PlayFabId;
        public string VirtualCurrency;
    }

    public class ItemInstance
    {
        public string Annotation;
        public List<string> BundleContents;
        public string BundleParent;
        public string CatalogVersion;
        public Dictionary<string, string> CustomData;
        public string DisplayName;
        public DateTime? Expiration;
        public string ItemClass;
        public string ItemId;
        public string ItemInstanceId;
        public DateTime? PurchaseDate;
        public int? RemainingUses;
        public string UnitCurrency;
        public uint UnitPrice;
        public int? UsesIncrementedBy;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class CatalogItem
    {
        public CatalogItemBundleInfo Bundle;
        public string CatalogVersion;
        public CatalogItemConsumableInfo Consumable;
        public string CustomData;
        public string Description;
        public string DisplayName;
        public bool IsStackable;
        public bool IsTradable;
        public string ItemClass;
        public string ItemId;
        public string ItemImageUrl;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public List<string> BundledResultTables;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
        public uint? UsagePeriod;
        public string UsagePeriodGroup;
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
        public string CharacterId;
        public string CouponCode;
        public Dictionary<string, string> CustomTags;
    }

    public class RedeemCouponResult : PlayFabResultCommon
    {
        public List<ItemInstance> GrantedItems;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string CurrencyCode;
        public Dictionary<string, string> CustomTags;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
        public List<PurchaseReceiptFulfillment> Fulfillments;
    }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string CurrencyCode;
        public Dictionary<string, string> CustomTags;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon
    {
        public List<PurchaseReceiptFulfillment> Fulfillments;
    }

    public class PurchaseReceiptFulfillment
    {
        public List<ItemInstance> FulfilledItems;
        public string RecordedPriceSource;
        public string RecordedTransactionCurrency;
        public uint? RecordedTransactionTotal;
    }

    // ---- CloudScript ----

    public enum CloudScriptRevisionOption
    {
        Live,
        Latest,
        Specific
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> CustomTags;
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public int APIRequestsIssued;
        public ScriptExecutionError Error;
        public double ExecutionTimeSeconds;
        public string FunctionName;
        public object FunctionResult;
        public bool? FunctionResultTooLarge;
        public int HttpRequestsIssued;
        public List<LogStatement> Logs;
        public int Revision;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class LogStatement
    {
        public object Data;
        public string Level;
        public string Message;
    }
}
