// Stands in for the PlayFab title servers behind the client API: accounts by login id, title data,
// user data, virtual currency (a subtraction tagged "PurchasedItemID" grants that catalog item, as the title's rule
// for purchases with virtual currency does), catalog, inventory, coupons, display names, tags, player events,
// receipt validation and CloudScript ("timeStamp", "MatchMakingCall"). State lives in
// <Engine.DataFolder>/playfab-state.json and is written after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine.StandIn;

namespace PlayFab
{
    /// <summary>A refusal by the stand-in server; PlayFabClientAPI turns it into a PlayFabError.</summary>
    internal class StandInServerException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public readonly int HttpCode;

        public StandInServerException(PlayFabErrorCode code, string message, int httpCode = 400) : base(message)
        {
            Code = code;
            HttpCode = httpCode;
        }
    }

    public static class PlayFabStandInServer
    {
        public const string StateFileName = "playfab-state.json";
        public const string ReceiptStore = "StandInBilling";

        private static StandInState _state;
        private static string _stateFolder;
        private static StandInSeed _seed;
        private static readonly Random _random = new Random();

        private static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Formatting = Formatting.Indented
        };

        /// <summary>Path of the state file, or null while the engine has no data folder.</summary>
        public static string StateFilePath =>
            string.IsNullOrEmpty(Engine.DataFolder) ? null : Path.Combine(Engine.DataFolder, StateFileName);

        /// <summary>The billing stand-in registers here each receipt it issues for a purchase that was paid.</summary>
        public static void RegisterIssuedReceipt(string transactionId)
        {
            if (string.IsNullOrEmpty(transactionId))
            {
                return;
            }
            if (!State.IssuedReceipts.Contains(transactionId))
            {
                State.IssuedReceipts.Add(transactionId);
                Save();
            }
        }

        /// <summary>Sets a title data value of the title in the data folder, as the title's admin does (PlayFab's admin SetTitleData).</summary>
        public static void SetTitleData(string key, string value)
        {
            State.TitleData[key] = value;
            Save();
        }

        /// <summary>Forgets the client session and the loaded state; the next call reads the state file again.</summary>
        public static void Reset()
        {
            PlayFabSettings.staticPlayer.ForgetAllCredentials();
            _state = null;
            _stateFolder = null;
            _seed = null;
        }

        // ------------------------------------------------------------------ state

        internal static StandInState State
        {
            get
            {
                var folder = Engine.DataFolder ?? "";
                if (_state == null || _stateFolder != folder)
                {
                    _state = LoadState();
                    _stateFolder = folder;
                }
                return _state;
            }
        }

        internal static StandInSeed Seed => _seed ??= StandInSeed.Load();

        private static StandInState LoadState()
        {
            var path = StateFilePath;
            if (path != null && File.Exists(path))
            {
                try
                {
                    return JsonConvert.DeserializeObject<StandInState>(File.ReadAllText(path), StateSettings) ?? new StandInState();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError($"PlayFab stand-in: cannot read {path}: {e.Message}");
                }
            }
            return new StandInState();
        }

        internal static void Save()
        {
            var path = StateFilePath;
            if (path == null || _state == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_state, StateSettings));
            File.Move(temp, path, true);
        }

        private static StandInAccount FindAccount(string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId))
            {
                return null;
            }
            State.Accounts.TryGetValue(playFabId, out var account);
            return account;
        }

        /// <summary>The account of the logged-in client.</summary>
        internal static StandInAccount Caller
        {
            get
            {
                var account = FindAccount(PlayFabSettings.staticPlayer.PlayFabId);
                if (account == null || !PlayFabSettings.staticPlayer.IsClientLoggedIn())
                {
                    throw new StandInServerException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
                }
                return account;
            }
        }

        internal static void RequireLogin()
        {
            _ = Caller;
        }

        private static string NewHexId(int length)
        {
            const string hex = "0123456789ABCDEF";
            var chars = new char[length];
            for (var i = 0; i < length; i++)
            {
                chars[i] = hex[_random.Next(16)];
            }
            return new string(chars);
        }

        // ------------------------------------------------------------------ login and links

        internal enum LoginKind
        {
            CustomId,
            AndroidDevice,
            IosDevice,
            Google
        }

        private static string GetLoginId(StandInAccount account, LoginKind kind)
        {
            switch (kind)
            {
                case LoginKind.CustomId: return account.CustomId;
                case LoginKind.AndroidDevice: return account.AndroidDeviceId;
                case LoginKind.IosDevice: return account.IosDeviceId;
                default: return account.GoogleId;
            }
        }

        private static void SetLoginId(StandInAccount account, LoginKind kind, string id)
        {
            switch (kind)
            {
                case LoginKind.CustomId: account.CustomId = id; break;
                case LoginKind.AndroidDevice: account.AndroidDeviceId = id; break;
                case LoginKind.IosDevice: account.IosDeviceId = id; break;
                default: account.GoogleId = id; break;
            }
        }

        internal static LoginResult Login(LoginKind kind, string id, bool? createAccount, GetPlayerCombinedInfoRequestParams infoRequest)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidParams, $"Invalid input parameters: the {kind} id is required");
            }

            var account = State.Accounts.Values.FirstOrDefault(a => GetLoginId(a, kind) == id);
            var newlyCreated = false;
            if (account == null)
            {
                if (createAccount != true)
                {
                    throw new StandInServerException(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                account = new StandInAccount
                {
                    PlayFabId = NewHexId(16),
                    Created = DateTime.UtcNow
                };
                while (State.Accounts.ContainsKey(account.PlayFabId))
                {
                    account.PlayFabId = NewHexId(16);
                }
                SetLoginId(account, kind, id);
                foreach (var currency in Seed.VirtualCurrencies)
                {
                    account.VirtualCurrency[currency.CurrencyCode] = currency.InitialDeposit;
                }
                State.Accounts[account.PlayFabId] = account;
                newlyCreated = true;
            }

            Save();
            UnityEngine.Debug.Log($"PlayFab stand-in: {(newlyCreated ? "new" : "existing")} account {account.PlayFabId} logged in by {kind} id");

            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + NewHexId(16),
                InfoResultPayload = BuildPayload(account, infoRequest),
                TreatmentAssignment = new TreatmentAssignment { Variables = new List<Variable>() }
            };
        }

        internal static void Link(LoginKind kind, string id, bool? forceLink)
        {
            var caller = Caller;
            if (string.IsNullOrEmpty(id))
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidParams, $"Invalid input parameters: the {kind} id is required");
            }
            var holder = State.Accounts.Values.FirstOrDefault(a => a != caller && GetLoginId(a, kind) == id);
            if (holder != null)
            {
                if (forceLink != true)
                {
                    throw new StandInServerException(PlayFabErrorCode.LinkedAccountAlreadyClaimed,
                        $"The {kind} id is already linked to another account");
                }
                SetLoginId(holder, kind, null);
            }
            SetLoginId(caller, kind, id);
            Save();
        }

        // ------------------------------------------------------------------ combined info, profile, account

        internal static GetPlayerCombinedInfoResultPayload BuildPayload(StandInAccount account, GetPlayerCombinedInfoRequestParams p)
        {
            if (p == null)
            {
                return null;
            }
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (p.GetUserAccountInfo)
            {
                payload.AccountInfo = BuildAccountInfo(account);
            }
            if (p.GetTitleData)
            {
                payload.TitleData = GetTitleData(p.TitleDataKeys);
            }
            if (p.GetUserData)
            {
                payload.UserData = CopyUserData(account, p.UserDataKeys, false);
            }
            if (p.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency);
            }
            if (p.GetPlayerProfile)
            {
                payload.PlayerProfile = BuildProfile(account, p.ProfileConstraints);
            }
            return payload;
        }

        private static PlayerProfileModel BuildProfile(StandInAccount account, PlayerProfileViewConstraints constraints)
        {
            // Without constraints PlayFab shows the display name only.
            var c = constraints ?? new PlayerProfileViewConstraints { ShowDisplayName = true };
            return new PlayerProfileModel
            {
                DisplayName = c.ShowDisplayName ? account.DisplayName : null,
                Tags = c.ShowTags ? account.Tags.Select(t => new TagModel { TagValue = FullTag(t) }).ToList() : null
            };
        }

        private static string FullTag(string tag)
        {
            return $"title.{PlayFabSettings.TitleId}.{tag}";
        }

        private static UserAccountInfo BuildAccountInfo(StandInAccount account)
        {
            return new UserAccountInfo
            {
                PlayFabId = account.PlayFabId,
                Created = account.Created,
                CustomIdInfo = account.CustomId == null ? null : new UserCustomIdInfo { CustomId = account.CustomId },
                GoogleInfo = account.GoogleId == null ? null : new UserGoogleInfo { GoogleId = account.GoogleId },
                TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName }
            };
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request)
        {
            var caller = Caller;
            var account = string.IsNullOrEmpty(request.PlayFabId) ? caller : FindAccount(request.PlayFabId)
                ?? throw new StandInServerException(PlayFabErrorCode.AccountNotFound, "User not found");
            return new GetPlayerCombinedInfoResult
            {
                InfoResultPayload = BuildPayload(account, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams())
            };
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            var caller = Caller;
            StandInAccount account;
            if (!string.IsNullOrEmpty(request.PlayFabId))
            {
                account = FindAccount(request.PlayFabId);
            }
            else if (!string.IsNullOrEmpty(request.TitleDisplayName))
            {
                account = State.Accounts.Values.FirstOrDefault(a =>
                    string.Equals(a.DisplayName, request.TitleDisplayName, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                account = caller;
            }
            if (account == null)
            {
                throw new StandInServerException(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return new GetAccountInfoResult { AccountInfo = BuildAccountInfo(account) };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateDisplayName(UpdateUserTitleDisplayNameRequest request)
        {
            var caller = Caller;
            var name = request.DisplayName?.Trim();
            if (name == null || name.Length < 3 || name.Length > 21)
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidParams,
                    "Invalid input parameters: DisplayName must be between 3 and 25 characters (the 4-digit tag added takes 4)");
            }

            // The player keeps the 4-digit tag they have, unless another player holds that name with it.
            string digits = null;
            if (caller.DisplayName != null && caller.DisplayName.Length > 4)
            {
                var current = caller.DisplayName.Substring(caller.DisplayName.Length - 4);
                if (current.All(char.IsDigit) && !IsDisplayNameTaken(name + current, caller))
                {
                    digits = current;
                }
            }
            if (digits == null)
            {
                var start = _random.Next(10000);
                for (var i = 0; i < 10000 && digits == null; i++)
                {
                    var candidate = ((start + i) % 10000).ToString("D4");
                    if (!IsDisplayNameTaken(name + candidate, caller))
                    {
                        digits = candidate;
                    }
                }
                if (digits == null)
                {
                    throw new StandInServerException(PlayFabErrorCode.NameNotAvailable, "Name not available");
                }
            }

            caller.DisplayName = name + digits;
            Save();
            return new UpdateUserTitleDisplayNameResult { DisplayName = caller.DisplayName };
        }

        private static bool IsDisplayNameTaken(string fullName, StandInAccount except)
        {
            return State.Accounts.Values.Any(a => a != except && string.Equals(a.DisplayName, fullName, StringComparison.OrdinalIgnoreCase));
        }

        internal static GetPlayerTagsResult GetPlayerTags(GetPlayerTagsRequest request)
        {
            var caller = Caller;
            var account = string.IsNullOrEmpty(request.PlayFabId) ? caller : FindAccount(request.PlayFabId)
                ?? throw new StandInServerException(PlayFabErrorCode.AccountNotFound, "User not found");
            return new GetPlayerTagsResult { Tags = account.Tags.Select(FullTag).ToList() };
        }

        internal static GetPlayerSegmentsResult GetPlayerSegments()
        {
            var caller = Caller;
            // All Players, and New Players in the account's first day (the game reads no segment's fields).
            var segments = new List<GetSegmentResult> { new GetSegmentResult() };
            if (caller.Created > DateTime.UtcNow.AddDays(-1))
            {
                segments.Add(new GetSegmentResult());
            }
            return new GetPlayerSegmentsResult { Segments = segments };
        }

        internal static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest request)
        {
            RequireLogin();
            if (string.IsNullOrEmpty(request.EventName))
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: EventName is required");
            }
            UnityEngine.Debug.Log($"PlayFab player event {request.EventName} {JsonConvert.SerializeObject(request.Body)}");
            return new WriteEventResponse();
        }

        // ------------------------------------------------------------------ data

        internal static Dictionary<string, string> GetTitleData(List<string> keys)
        {
            return Seed.TitleData
                .Where(pair => !State.TitleData.ContainsKey(pair.Key))
                .Concat(State.TitleData)
                .Where(pair => keys == null || keys.Count == 0 || keys.Contains(pair.Key))
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        private static Dictionary<string, UserDataRecord> CopyUserData(StandInAccount account, List<string> keys, bool publicOnly)
        {
            return account.UserData
                .Where(pair => keys == null || keys.Count == 0 || keys.Contains(pair.Key))
                .Where(pair => !publicOnly || pair.Value.Permission == UserDataPermission.Public)
                .ToDictionary(pair => pair.Key, pair => new UserDataRecord
                {
                    Value = pair.Value.Value,
                    LastUpdated = pair.Value.LastUpdated,
                    Permission = pair.Value.Permission
                });
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            var caller = Caller;
            var account = string.IsNullOrEmpty(request.PlayFabId) ? caller : FindAccount(request.PlayFabId)
                ?? throw new StandInServerException(PlayFabErrorCode.AccountNotFound, "User not found");
            if (request.IfChangedFromDataVersion.HasValue && request.IfChangedFromDataVersion.Value >= account.DataVersion)
            {
                return new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            }
            return new GetUserDataResult { Data = CopyUserData(account, request.Keys, account != caller) };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            var caller = Caller;
            var now = DateTime.UtcNow;
            if (request.Data != null)
            {
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null)
                    {
                        caller.UserData.Remove(pair.Key);
                        continue;
                    }
                    caller.UserData[pair.Key] = new UserDataRecord
                    {
                        Value = pair.Value,
                        LastUpdated = now,
                        Permission = request.Permission ?? UserDataPermission.Private
                    };
                }
            }
            if (request.KeysToRemove != null)
            {
                foreach (var key in request.KeysToRemove)
                {
                    caller.UserData.Remove(key);
                }
            }
            caller.DataVersion++;
            Save();
            UnityEngine.Debug.Log($"PlayFab stand-in: stored user data {string.Join(", ", request.Data?.Keys.ToArray() ?? new string[0])} (version {caller.DataVersion})");
            return new UpdateUserDataResult();
        }

        // ------------------------------------------------------------------ economy

        private static void CheckCurrency(string code)
        {
            if (string.IsNullOrEmpty(code) || !Seed.VirtualCurrencies.Exists(c => c.CurrencyCode == code))
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidVirtualCurrency, $"Invalid virtual currency {code}");
            }
        }

        internal static ModifyUserVirtualCurrencyResult ModifyVirtualCurrency(string code, int amount, bool subtract, Dictionary<string, string> customTags = null)
        {
            var caller = Caller;
            CheckCurrency(code);
            if (amount < 0)
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: Amount must not be negative");
            }
            caller.VirtualCurrency.TryGetValue(code, out var balance);
            if (subtract && balance < amount)
            {
                throw new StandInServerException(PlayFabErrorCode.InsufficientFunds, $"Insufficient funds: {code} balance {balance}, needed {amount}");
            }
            var change = subtract ? -amount : amount;
            caller.VirtualCurrency[code] = balance + change;
            // The title's rule for purchases with virtual currency: the catalog item the subtraction is tagged with is granted.
            if (subtract && customTags != null && customTags.TryGetValue("PurchasedItemID", out var purchasedItemId))
            {
                GrantItem(caller, purchasedItemId);
            }
            Save();
            UnityEngine.Debug.Log($"PlayFab stand-in: {code} {change:+#;-#;0} = {balance + change}");
            return new ModifyUserVirtualCurrencyResult
            {
                VirtualCurrency = code,
                Balance = balance + change
            };
        }

        private static List<ItemInstance> CopyInventory(StandInAccount account)
        {
            return account.Inventory.Select(CopyItem).ToList();
        }

        private static ItemInstance CopyItem(ItemInstance item)
        {
            return JsonConvert.DeserializeObject<ItemInstance>(JsonConvert.SerializeObject(item));
        }

        internal static GetUserInventoryResult GetUserInventory()
        {
            var caller = Caller;
            return new GetUserInventoryResult { Inventory = CopyInventory(caller) };
        }

        private static void CheckCatalogVersion(string catalogVersion)
        {
            if (!string.IsNullOrEmpty(catalogVersion) && catalogVersion != Seed.CatalogVersion)
            {
                throw new StandInServerException(PlayFabErrorCode.CatalogNotConfigured, $"Catalog {catalogVersion} is not configured");
            }
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            RequireLogin();
            CheckCatalogVersion(request.CatalogVersion);
            return new GetCatalogItemsResult
            {
                Catalog = Seed.Catalog
                    .Select(item => JsonConvert.DeserializeObject<CatalogItem>(JsonConvert.SerializeObject(item)))
                    .ToList()
            };
        }

        /// <summary>Grants a catalog item (and what its bundle holds) to the account; returns the granted instances.</summary>
        private static List<ItemInstance> GrantItem(StandInAccount account, string itemId, int depth = 0)
        {
            var granted = new List<ItemInstance>();
            var catalogItem = Seed.Catalog.FirstOrDefault(i => i.ItemId == itemId);
            if (catalogItem == null || depth > 4)
            {
                return granted;
            }

            var uses = catalogItem.Consumable?.UsageCount;
            var existing = catalogItem.IsStackable ? account.Inventory.FirstOrDefault(i => i.ItemId == itemId) : null;
            if (existing != null && uses.HasValue)
            {
                existing.RemainingUses = (existing.RemainingUses ?? 0) + (int)uses.Value;
                granted.Add(CopyItem(existing));
            }
            else
            {
                var instance = new ItemInstance
                {
                    ItemId = catalogItem.ItemId,
                    RemainingUses = uses.HasValue ? (int)uses.Value : null
                };
                account.Inventory.Add(instance);
                granted.Add(CopyItem(instance));
            }

            if (catalogItem.Bundle != null)
            {
                if (catalogItem.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var pair in catalogItem.Bundle.BundledVirtualCurrencies)
                    {
                        account.VirtualCurrency.TryGetValue(pair.Key, out var balance);
                        account.VirtualCurrency[pair.Key] = balance + (int)pair.Value;
                    }
                }
                if (catalogItem.Bundle.BundledItems != null)
                {
                    foreach (var bundled in catalogItem.Bundle.BundledItems)
                    {
                        granted.AddRange(GrantItem(account, bundled, depth + 1));
                    }
                }
            }
            return granted;
        }

        internal static RedeemCouponResult RedeemCoupon(RedeemCouponRequest request)
        {
            var caller = Caller;
            CheckCatalogVersion(request.CatalogVersion);
            var code = request.CouponCode?.Trim();
            var coupon = string.IsNullOrEmpty(code)
                ? null
                : Seed.Coupons.FirstOrDefault(c => string.Equals(c.CouponCode, code, StringComparison.OrdinalIgnoreCase));
            if (coupon == null)
            {
                throw new StandInServerException(PlayFabErrorCode.CouponCodeNotFound, "Coupon code not found");
            }
            var key = coupon.CouponCode.ToLowerInvariant();
            if (State.RedeemedCoupons.ContainsKey(key))
            {
                throw new StandInServerException(PlayFabErrorCode.CouponAlreadyRedeemed, "Coupon already redeemed");
            }
            State.RedeemedCoupons[key] = caller.PlayFabId;
            var granted = new List<ItemInstance>();
            foreach (var itemId in coupon.ItemIds)
            {
                granted.AddRange(GrantItem(caller, itemId));
            }
            Save();
            return new RedeemCouponResult { GrantedItems = granted };
        }

        // ------------------------------------------------------------------ receipts

        /// <summary>
        /// Accepts only a JSON receipt (at top level or in a nested "Payload"/"json" string) with "Store":"StandInBilling"
        /// whose "TransactionID" the billing stand-in registered; each such receipt once. Grants the catalog item named
        /// by the receipt's product id, as PlayFab grants the purchased item.
        /// </summary>
        internal static void ValidateReceipt(string receipt)
        {
            var caller = Caller;
            var receiptObject = FindStandInReceipt(receipt, 0);
            var transactionId = (string)receiptObject?["TransactionID"];
            if (receiptObject == null || string.IsNullOrEmpty(transactionId) || !State.IssuedReceipts.Contains(transactionId))
            {
                throw new StandInServerException(PlayFabErrorCode.InvalidReceipt, "Receipt is invalid");
            }
            if (State.UsedReceipts.ContainsKey(transactionId))
            {
                throw new StandInServerException(PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt has already been used");
            }
            State.UsedReceipts[transactionId] = caller.PlayFabId;

            var productId = FindProductId(receiptObject, 0);
            if (productId != null) GrantItem(caller, productId);
            Save();
        }

        private static JObject ParseObject(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                return JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JObject FindStandInReceipt(string text, int depth)
        {
            var obj = ParseObject(text);
            if (obj == null || depth > 3)
            {
                return null;
            }
            if ((string)obj["Store"] == ReceiptStore)
            {
                return obj;
            }
            foreach (var name in new[] { "Payload", "json" })
            {
                if (obj[name]?.Type == JTokenType.String)
                {
                    var inner = FindStandInReceipt((string)obj[name], depth + 1);
                    if (inner != null)
                    {
                        return inner;
                    }
                }
            }
            return null;
        }

        private static string FindProductId(JObject obj, int depth)
        {
            foreach (var name in new[] { "productId", "ProductId", "ProductID", "product_id" })
            {
                if (obj[name]?.Type == JTokenType.String)
                {
                    return (string)obj[name];
                }
            }
            if (depth > 3)
            {
                return null;
            }
            foreach (var name in new[] { "Payload", "json" })
            {
                var inner = obj[name]?.Type == JTokenType.String ? ParseObject((string)obj[name]) : null;
                var found = inner == null ? null : FindProductId(inner, depth + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ------------------------------------------------------------------ CloudScript

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
        {
            var caller = Caller;
            JsonObject functionResult;
            switch (request.FunctionName)
            {
                case "timeStamp":
                    functionResult = new JsonObject
                    {
                        ["timeValue"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };
                    break;
                case "MatchMakingCall":
                    var parameter = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
                    var response = MatchmakingServerStandIn.Handle(
                        caller.PlayFabId,
                        (string)parameter["Endpoint"],
                        (string)parameter["Method"],
                        (string)parameter["Body"],
                        (string)parameter["ClientVersion"]);
                    functionResult = new JsonObject
                    {
                        ["httpResponse"] = new JsonObject
                        {
                            ["status_code"] = response.StatusCode,
                            ["message"] = response.Message,
                            ["data"] = response.Data
                        }
                    };
                    break;
                default:
                    throw new StandInServerException(PlayFabErrorCode.CloudScriptNotFound,
                        $"No function named {request.FunctionName} was found to execute", 404);
            }
            UnityEngine.Debug.Log($"PlayFab stand-in: CloudScript {request.FunctionName} answered {functionResult}");
            return new ExecuteCloudScriptResult { FunctionResult = functionResult };
        }
    }
}
