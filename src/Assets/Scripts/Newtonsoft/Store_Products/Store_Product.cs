/*
 * A serializable store offer that holds what it sells (items, resources, island themes, avatars),
 * its per-store ids and its eligibility settings, and works out from these what kind of product it
 * is and whether the player may be offered it. Ids and localization keys use the static enum value
 * when it is not None and otherwise fall back to a dynamic string. Timing fields are
 * "hours:minutes:seconds" strings, parsed again on every call and added to the current time or to
 * the saved first-login timestamp. The eligibility methods read player, save and event state
 * through GenericManager singletons, so those managers must exist before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityUtilities;

namespace SiegeCastles
{
    [Serializable]
    public class StoreProduct
    {
        /// <summary>
        /// Used as the id only while StaticId is None, but GetExpireId prefers it whenever it is
        /// non-empty.
        /// </summary>
        [HideInInspector]
        public string DynamicId;
        public IAPProduct StaticId;

        public ProductType ProductType;

        public List<StoreSpecificData> StoreSpecificData = new List<StoreSpecificData>();

        public List<StoreItem> Items = new List<StoreItem>();
        public List<StoreResource> Resources = new List<StoreResource>();

        public List<StoreIslandTheme> IslandThemes = new List<StoreIslandTheme>();
        public List<StoreAvatar> Avatars = new List<StoreAvatar>();

        /// <summary>
        /// An "hours:minutes:seconds" offset from first login; empty or "00:00:00" means there is
        /// no login-time requirement.
        /// </summary>
        public string TimeFromFirstLoginToOffer;
        public string Duration;

        public int MatchesPlayedUntilOffer;
        public int LevelUntilOffer;

        public int BundleOrderNumber;

        [HideInInspector]
        public string MinimumClientVersion;

        /// <summary>
        /// Excluded from JSON, so it is never filled from serialized product data.
        /// </summary>
        [JsonIgnore]
        public string EventId;

        public string NextBundleInterval;

        public bool HasBundlePurchases;
        public bool HasPurchases;

        public bool BundleActive;
        public bool DebugActive;

        public bool FreePurchase;

        public string GetId()
        {
            if (StaticId != IAPProduct.None)
            {
                return StaticId.ToString();
            }

            return DynamicId;
        }
        
        /// <summary>
        /// Uses the opposite precedence to GetId: with StaticId set and DynamicId "abc", GetId
        /// returns the enum name but this returns "abc".
        /// </summary>
        public string GetExpireId()
        {
            if (!string.IsNullOrEmpty(DynamicId))
            {
                return DynamicId;
            }

            return GetId();
        }

        [JsonIgnore]
        public bool HasTimeFromFirstLoginToOffer => !string.IsNullOrEmpty(TimeFromFirstLoginToOffer) && !string.Equals(TimeFromFirstLoginToOffer, "00:00:00");

        /// <summary>
        /// Only "00:00:00" counts as no duration, so a null or empty Duration still reports true,
        /// even though GetEndTime returns default for it.
        /// </summary>
        [JsonIgnore]
        public bool HasDuration => !string.Equals(Duration, "00:00:00");

        [JsonIgnore]
        public bool HasMatchCountUntilOffer => MatchesPlayedUntilOffer != 0;
        
        [JsonIgnore]
        public bool HasLevelUntilOffer => LevelUntilOffer != 0;

        [JsonIgnore]
        public bool HasEventId => !string.IsNullOrEmpty(EventId);

        [JsonIgnore]
        public bool HasNextBundleInterval => !string.Equals(NextBundleInterval, "00:00:00");

        [JsonIgnore]
        public bool IsBundlePurchases => HasBundlePurchases;

        [JsonIgnore]
        public bool IsPurchases => HasPurchases;
        
        [JsonIgnore]
        public bool HasBundleActive => BundleActive;

        [JsonIgnore]
        public bool HasDebugActive => DebugActive;

        [JsonIgnore]
        public bool HasFreePurchase => FreePurchase;

        /// <summary>
        /// True if any one of the three requirements is set; each requirement is checked separately
        /// in StartingRequirementsAreMet.
        /// </summary>
        [JsonIgnore]
        public bool HasRequirementsToOffer => HasTimeFromFirstLoginToOffer || HasLevelUntilOffer || HasMatchCountUntilOffer;

        [LocalizationKey]
        public LocalizationKey StaticNameLocalizationKey;
        [HideInInspector]
        public string DynamicNameLocalizationKey;
        
        [LocalizationKey]
        public LocalizationKey StaticDescriptionLocalizationKey;
        [HideInInspector]
        public string DynamicDescriptionLocalizationKey;

        public string GetNameLocalizationKey()
        {
            if (StaticNameLocalizationKey != LocalizationKey.None)
            {
                return StaticNameLocalizationKey.ToString();
            }

            return DynamicNameLocalizationKey;
        }
        
        public string GetDescriptionLocalizationKey()
        {
            if (StaticDescriptionLocalizationKey != LocalizationKey.None)
            {
                return StaticDescriptionLocalizationKey.ToString();
            }

            return DynamicDescriptionLocalizationKey;
        }
        
        /// <summary>
        /// These singular accessors read index 0 and throw on an empty list, so callers must check
        /// IsItem, IsResource or IsIslandTheme first.
        /// </summary>
        [JsonIgnore]
        public StoreItem GetSingularItem => Items[0];

        [JsonIgnore]
        public StoreResource GetSingularResource => Resources[0];

        [JsonIgnore]
        public StoreIslandTheme GetSingularIslandTheme => IslandThemes[0];

        /// <summary>
        /// Exactly one resource with no items and no island themes; avatars and currency lists are
        /// not considered. A null Resources or Items list makes the nullable comparison false, so
        /// the result is false.
        /// </summary>
        [JsonIgnore]
        public bool IsHCPack
        {
            get
            {
                if (Resources?.Count == 1)
                {
                    if (Items?.Count == 0 && IslandThemes?.Count == 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Uses lifted nullable addition, so a null list makes the sum null and the comparison
        /// false. Example: one resource plus one item gives 2 &gt; 1 and is not an HC pack, so
        /// true. Avatars are not counted.
        /// </summary>
        [JsonIgnore]
        public bool IsBundle => !IsHCPack && (Resources?.Count + Items?.Count + IslandThemes?.Count + HardCurrencyProducts?.Count + SoftCurrencyProducts?.Count) > 1;
        
        [JsonIgnore]
        public bool IsItem => Items?.Count == 1;

        [JsonIgnore]
        public bool IsResource => Resources?.Count == 1;

        [JsonIgnore]
        public bool IsIslandTheme => IslandThemes?.Count == 1;

        /// <summary>
        /// Excluded from JSON, so these are filled in code, yet they count towards IsBundle.
        /// </summary>
        [JsonIgnore]
        public List<HardCurrencyProductInfo> HardCurrencyProducts = new List<HardCurrencyProductInfo>();
        
        [JsonIgnore]
        public List<SoftCurrencyProductInfo> SoftCurrencyProducts = new List<SoftCurrencyProductInfo>();

        [JsonIgnore]
        public bool IsAvatar            => Avatars?.Count == 1;

        [JsonIgnore]
        public StoreAvatar GetSingularAvatar => Avatars[0];
        
        /// <summary>
        /// Unlike IsValidBundle, this ignores whether the player is a developer and does not check
        /// the client version.
        /// </summary>
        [JsonIgnore]
        public bool IsActive => BundleActive || DebugActive;

        /// <summary>
        /// The order matters: bundles, themes and avatars count as one unit before single-resource
        /// quantities are read. Anything else falls through to the first item, which throws if
        /// Items is empty.
        /// </summary>
        public int GetItemCount(StoreType storeType)
        {
            if (IsBundle || IsIslandTheme || IsAvatar)
            {
                return 1;
            }

            if (IsResource)
            {
                return GetSingularResource.GetQuantity(storeType);
            }

            return GetSingularItem.GetQuantity(storeType);
        }
        
        public string GetStoreSpecificId(StoreType storeType)
        {
            // A missing store yields the default value from FirstOrDefault, which the next check
            // detects. The method then logs and returns an empty string.
            var storeSpecificData = StoreSpecificData.FirstOrDefault(ssd => ssd.StoreType == storeType);

            if (!storeSpecificData.Equals(default(StoreSpecificData)))
            {
                return storeSpecificData.StoreSpecificId;
            }
            
            Debug.Log($"You have not defined store specific id for item {GetId()} in store {storeType}");

            return string.Empty;
        }

        /// <summary>
        /// Returns true when no login requirement is set. Example: "01:30:00" is reached only once
        /// the current time is strictly after first login plus 1 h 30 m. int.Parse throws on a
        /// non-numeric part.
        /// </summary>
        public bool IsTimeFromFirstLoginReachedForOffer()
        {
            if (!HasTimeFromFirstLoginToOffer)
            {
                return true;
            }
            
            if (string.IsNullOrEmpty(TimeFromFirstLoginToOffer))
            {
                return false;
            }
            
            string[] parts = TimeFromFirstLoginToOffer.Split(':');
            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            if (parts.Length >= 1)
            {
                hours = int.Parse(parts[0]);
            }

            if (parts.Length >= 2)
            {
                minutes = int.Parse(parts[1]);
            }

            if (parts.Length >= 3)
            {
                seconds = int.Parse(parts[2]);
            }
            
            DateTime currentTime = TimeManager.GetCurrentTime();
            // Relies on the saved behaviour data already holding the first-login timestamp.
            DateTime loginTimestamp =
                GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.FirstLoginTimestamp;

            DateTime playerTimeFromFirstLogin = loginTimestamp.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);

            return currentTime > playerTimeFromFirstLogin;
        }

        /// <summary>
        /// Reached once the player level is at least LevelUntilOffer: with 5, level 5 passes and
        /// level 4 does not. A zero limit always passes.
        /// </summary>
        public bool IsLevelLimitReachedForOffer()
        {
            return !HasLevelUntilOffer ||
                   !(GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel < LevelUntilOffer);
        }
        
        /// <summary>
        /// Same rule as the level check, but applied to matches played.
        /// </summary>
        public bool IsMatchLimitReachedForOffer()
        {
            return !HasMatchCountUntilOffer ||
                   !(GenericManager<PlayerManager>.Instance.PlayerData.MatchesPlayed < MatchesPlayedUntilOffer);
        }

        /// <summary>
        /// The end is measured from the current time on each call, so at 10:00 a Duration of
        /// "02:00:00" gives 12:00, and calling again later moves it forward.
        /// </summary>
        public DateTime GetEndTime()
        {
            if (string.IsNullOrEmpty(Duration))
            {
                return default;
            }
            
            //hours:minutes:seconds
            string[] parts = Duration.Split(':');
            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            if (parts.Length >= 1)
            {
                hours = int.Parse(parts[0]);
            }

            if (parts.Length >= 2)
            {
                minutes = int.Parse(parts[1]);
            }

            if (parts.Length >= 3)
            {
                seconds = int.Parse(parts[2]);
            }

            DateTime currentTime = TimeManager.GetCurrentTime();
            return currentTime.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        }

        /// <summary>
        /// Prefers the saved active timed bundle's EndTime, so a running offer keeps a fixed end.
        /// Without one, it falls back to a freshly computed end. The result is negative once the
        /// end has passed.
        /// </summary>
        public TimeSpan GetRemainingTime(DateTime now)
        {
            DateTime endTime = GenericManager<SaveLoadManager>.Instance.CurrentStoreData.GetActiveTimedBundle(GetId())?.EndTime ?? GetEndTime();

            return endTime.Subtract(now);
        }
        
        /// <summary>
        /// A first-tutorial flag of 1 blocks the offer outright. The other checks run in order and
        /// stop at the first that fails.
        /// </summary>
        public bool StartingRequirementsAreMet()
        {
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                return false;
            }

            if (!IsTimeFromFirstLoginReachedForOffer())
            {
                return false;
            }

            if (!IsLevelLimitReachedForOffer())
            {
                return false;
            }

            if (!IsMatchLimitReachedForOffer())
            {
                return false;
            }

            return true;
        }

        public bool IsValidBundle()
        {
            // An active event's minimum version replaces the product's own.
            var version = MinimumClientVersion;
            
            var gameEvent = GenericManager<EventManager>.Instance.GetActiveEvent();
            if (gameEvent != null)
            {
                version = gameEvent.MinimumClientVersion;
            }
            
            // Developers may also see bundles flagged only DebugActive; either way the version
            // must pass SaveLoadManager's check.
            if (HasBundleActive || (GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper && HasDebugActive))
            {
                if (GenericManager<SaveLoadManager>.Instance.IsValidVersion(version))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same parsing as GetEndTime and returns the current time plus the interval, or
        /// default when the string is empty.
        /// </summary>
        public DateTime GetNextBundleInterval()
        {
            if (string.IsNullOrEmpty(NextBundleInterval))
            {
                return default;
            }

            string[] parts = NextBundleInterval.Split(':');
            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            if (parts.Length >= 1)
            {
                hours = int.Parse(parts[0]);
            }

            if (parts.Length >= 2)
            {
                minutes = int.Parse(parts[1]);
            }

            if (parts.Length >= 3)
            {
                seconds = int.Parse(parts[2]);
            }

            DateTime currentTime = TimeManager.GetCurrentTime();
            return currentTime.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        }
    }
}
