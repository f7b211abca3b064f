// Stands in for the data a PlayFab title keeps on its servers: player accounts (logins, user data,
// virtual currency, inventory, display name, tags), redeemed coupons, receipts, and the
// matchmaking server's records, and title data values set by the title's admin (over the seed's). Kept as one JSON file in the engine's data folder; plus the seed
// data (title data, catalog, coupons, virtual currencies) read from the PlayFabData folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal class StandInState
    {
        public Dictionary<string, StandInAccount> Accounts = new Dictionary<string, StandInAccount>();
        public Dictionary<string, string> RedeemedCoupons = new Dictionary<string, string>(); // coupon code -> PlayFabId
        public List<string> IssuedReceipts = new List<string>();
        public Dictionary<string, string> UsedReceipts = new Dictionary<string, string>(); // transaction id -> PlayFabId
        public MatchmakingState Matchmaking = new MatchmakingState();
        public Dictionary<string, string> TitleData = new Dictionary<string, string>(); // set by the title's admin, over the seed's
    }

    internal class StandInAccount
    {
        public string PlayFabId;
        public DateTime Created;
        public string CustomId;
        public string AndroidDeviceId;
        public string IosDeviceId;
        public string GoogleId;
        public string DisplayName;
        public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
        public uint DataVersion;
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public List<string> Tags = new List<string>();
    }

    internal class StandInCoupon
    {
        public string CouponCode;
        public List<string> ItemIds = new List<string>();
    }

    internal class StandInVirtualCurrency
    {
        public string CurrencyCode;
        public int InitialDeposit;
    }

    /// <summary>The seed files of the title (stubs/PlayFab/Data, copied to PlayFabData/ in the output).</summary>
    internal class StandInSeed
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public string CatalogVersion = "default";
        public List<CatalogItem> Catalog = new List<CatalogItem>();
        public List<StandInCoupon> Coupons = new List<StandInCoupon>();
        public List<StandInVirtualCurrency> VirtualCurrencies = new List<StandInVirtualCurrency>();
        public List<MatchmakingPlayer> MatchmakingPlayers = new List<MatchmakingPlayer>();  // castles other players posted before

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "PlayFabData");

        public static StandInSeed Load()
        {
            var seed = new StandInSeed();

            var titleData = ReadObject("TitleData.json");
            if (titleData != null)
            {
                foreach (var property in titleData.Properties())
                {
                    seed.TitleData[property.Name] = property.Value.Type == JTokenType.String
                        ? (string)property.Value
                        : property.Value.ToString(Formatting.None);
                }
            }

            var catalog = ReadObject("Catalog.json");
            if (catalog != null)
            {
                seed.CatalogVersion = (string)catalog["CatalogVersion"] ?? "default";
                if (catalog["Catalog"] is JArray items)
                {
                    foreach (var token in items)
                    {
                        if (!(token is JObject item))
                        {
                            continue;
                        }
                        var customData = item["CustomData"];
                        if (customData != null && customData.Type != JTokenType.String && customData.Type != JTokenType.Null)
                        {
                            item["CustomData"] = customData.ToString(Formatting.None);
                        }
                        seed.Catalog.Add(item.ToObject<CatalogItem>());
                    }
                }
            }

            var coupons = ReadObject("Coupons.json");
            if (coupons?["Coupons"] != null)
            {
                seed.Coupons = coupons["Coupons"].ToObject<List<StandInCoupon>>() ?? new List<StandInCoupon>();
            }

            var currencies = ReadObject("VirtualCurrencies.json");
            if (currencies?["VirtualCurrencies"] != null)
            {
                seed.VirtualCurrencies = currencies["VirtualCurrencies"].ToObject<List<StandInVirtualCurrency>>() ?? new List<StandInVirtualCurrency>();
            }
            if (!seed.VirtualCurrencies.Exists(c => c.CurrencyCode == "HC"))
            {
                seed.VirtualCurrencies.Add(new StandInVirtualCurrency { CurrencyCode = "HC", InitialDeposit = 0 });
            }

            var players = ReadObject("MatchmakingPlayers.json");
            foreach (var player in players?["Players"] as JArray ?? new JArray())
            {
                var seeded = player.ToObject<MatchmakingPlayer>();
                seeded.CastleJson = player["Castle"]?.ToString(Formatting.None);
                seed.MatchmakingPlayers.Add(seeded);
            }

            return seed;
        }

        private static JObject ReadObject(string fileName)
        {
            var path = Path.Combine(Folder, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"PlayFab stand-in: cannot read seed file {path}: {e.Message}");
                return null;
            }
        }
    }
}
