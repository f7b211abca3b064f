/*
 * Resolves game feature settings from remote configuration and falls back to built-in backups.
 * Initialize reads, for each feature key, a global definition from title data and a treatment
 * value through PlayFabManager. It wraps them in a Feature<T> and writes the result into the
 * shared SaveLoadManager.Instance.CurrentFeatureData, storing a default value when title data has
 * no entry for that key. Each public getter reads that shared data and answers from the matching
 * backup field when the stored entry is default. Either way, the answer goes through
 * GetActiveFeatureDefinition. The getters never call Initialize, so they report whatever
 * CurrentFeatureData holds at the time they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Game-wide singleton: Awake calls InitializeSingleton, and only the instance for which that
    /// call succeeds goes on to log the backup features. The backup fields below are per-instance
    /// readonly values and are never written to the saved data.
    /// </summary>
    public class FeatureManager : ImmortalSingletonBase<FeatureManager>
    {
        /// <summary>
        /// Fallback for GetChestRewardUnlockType when the saved chest reward feature is default.
        /// Its Id equals ChestRewardPath, so it carries the same key a remote entry would.
        /// </summary>
        private readonly Feature<ChestRewardUnlockFeatureData> _backupChestRewardFeature = new Feature<ChestRewardUnlockFeatureData>()
        {
            Id = ChestRewardPath,
            GlobalFeatureDefinition = new FeatureDefinition<ChestRewardUnlockFeatureData>()
            {
                Data = new ChestRewardUnlockFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    UnlockType = RewardUnlockType.HC
                },
                Status = FeatureStatus.Enabled
            }
        };
        /// <summary>
        /// One backup per interstitial source, with Ids built as "Ad.Interstitial.&lt;source
        /// name&gt;", such as "Ad.Interstitial.NextBattle". This matches what MakeInterstitialPath
        /// produces, so GetFeatureDefinition can find either kind by the source name. Only the
        /// NextBattle entry has ShowAds set to true.
        /// </summary>
        private readonly IReadOnlyList<Feature<BattleInterstitialFeatureData>> _backupInterstitialFeatures = new List<Feature<BattleInterstitialFeatureData>>()
        {
            new Feature<BattleInterstitialFeatureData>()
            {
                Id = $"{InterstitialPath}.{InterstitialAdSource.NextBattle}",
                GlobalFeatureDefinition = new FeatureDefinition<BattleInterstitialFeatureData>()
                {
                    Status = FeatureStatus.Enabled,
                    Data = new BattleInterstitialFeatureData()
                    {
                        BattleInterval = 3,
                        DataSource = FeatureDataSource.Backup,
                        MinimumIntervalSeconds = 45,
                        ShowAds = true,
                    }
                }
            },
            new Feature<BattleInterstitialFeatureData>()
            {
                Id = $"{InterstitialPath}.{InterstitialAdSource.ReturnToKingdom}",
                GlobalFeatureDefinition = new FeatureDefinition<BattleInterstitialFeatureData>()
                {
                    Status = FeatureStatus.Enabled,
                    Data = new BattleInterstitialFeatureData()
                    {
                        DataSource = FeatureDataSource.Backup,
                        ShowAds = false
                    }
                }
            }
        };

        /// <summary>
        /// Backup for ShouldForceOnline: every location flag is false, so with no remote entry no
        /// location forces online. Unlike the other backups, it sets no Status.
        /// </summary>
        private readonly Feature<AlwaysOnlineFeatureData> _backupAlwaysOnlineFeature = new Feature<AlwaysOnlineFeatureData>()
        {
            Id = AlwaysOnlinePath,
            GlobalFeatureDefinition = new FeatureDefinition<AlwaysOnlineFeatureData>()
            {
                Data = new AlwaysOnlineFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    ShowInStore = false,
                    ShowInKingdom = false,
                    ShowInCastleBuilding = false,
                    ShowInBattle = false
                }
            }
        };

        /// <summary>
        /// Backup for the chest reroll getters when the saved entry is default; it allows a reroll
        /// count of 1.
        /// </summary>
        private readonly Feature<ChestRerollFeatureData> _backupChestRerollOnlineFeature = new Feature<ChestRerollFeatureData>()
        {
            Id = ChestRerollPath,
            GlobalFeatureDefinition = new FeatureDefinition<ChestRerollFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new ChestRerollFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    RerollCount = 1
                }
            }
        };
        /// <summary>
        /// Backup thresholds returned whole by GetReviewRequestFeature: level 4, 2 days since first
        /// login, 3 days between requests, 30 matches and a win streak of 1.
        /// </summary>
        private readonly Feature<ReviewRequestFeatureData> _backupReviewRequestFeature = new Feature<ReviewRequestFeatureData>()
        {
            Id = ReviewRequestPath,
            GlobalFeatureDefinition = new FeatureDefinition<ReviewRequestFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new ReviewRequestFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    MinimumLevelToShow = 4,
                    DurationFromFirstLoginToShow = TimeSpan.FromDays(2),
                    IntervalToShow = TimeSpan.FromDays(3),
                    MinimumMatchCountToShow = 30,
                    MinimumCurrentWinStreakToShow = 1
                }
            }
        };

        /// <summary>
        /// Backup for GetGauntletContinueCount and GetGauntletContinueFeatureData; it allows a
        /// continue count of 1.
        /// </summary>
        private readonly Feature<GauntletContinueFeatureData> _backupGauntletContinueFeature = new Feature<GauntletContinueFeatureData>()
        {
            Id = GauntletContinuePath,
            GlobalFeatureDefinition = new FeatureDefinition<GauntletContinueFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new GauntletContinueFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    ContinueCount = 1
                }
            }
        };

        /// <summary>
        /// Backup reward amount of 35, used by both bread rewarded-ad getters when no remote entry
        /// was stored.
        /// </summary>
        private readonly Feature<BreadRewardedAdFeatureData> _backupBreadRewardedAdFeature = new Feature<BreadRewardedAdFeatureData>()
        {
            Id = BreadRewardedAdPath,
            GlobalFeatureDefinition = new FeatureDefinition<BreadRewardedAdFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new BreadRewardedAdFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    RewardAmount = 35,
                }
            }
        };

        private readonly Feature<BoostedBattleRewardedAdFeatureData> _backupBoostedBattleRewardedAdFeature = new Feature<BoostedBattleRewardedAdFeatureData>()
        {
            Id = BoostedBattleRewardedAdPath,
            GlobalFeatureDefinition = new FeatureDefinition<BoostedBattleRewardedAdFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new BoostedBattleRewardedAdFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    Active = true,
                }
            }
        };

        /// <summary>
        /// Backup for GetBreadRefill and GetBreadRefillFeatureData, with refill switched on.
        /// </summary>
        private readonly Feature<BreadRefillFeatureData> _backupBreadRefillFeature = new Feature<BreadRefillFeatureData>()
        {
            Id = BreadRefillPath,
            GlobalFeatureDefinition = new FeatureDefinition<BreadRefillFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new BreadRefillFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    RefillBread = true,
                }
            }
        };

        private readonly Feature<SkipStoryFeatureData> _backupSkipStoryFeature = new Feature<SkipStoryFeatureData>()
        {
            Id = SkipStoryPath,
            GlobalFeatureDefinition = new FeatureDefinition<SkipStoryFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new SkipStoryFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    SkipStory = true,
                }
            }
        };

        private readonly Feature<ExtraFarmJobFeatureData> _backupExtraFarmJobFeature = new Feature<ExtraFarmJobFeatureData>()
        {
            Id = ExtraFarmJobPath,
            GlobalFeatureDefinition = new FeatureDefinition<ExtraFarmJobFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new ExtraFarmJobFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    ExtraFarmJob = true,
                }
            }
        };

        private readonly Feature<HidePlayerLevelFeatureData> _backupHidePlayerLevelFeature = new Feature<HidePlayerLevelFeatureData>()
        {
            Id = HidePlayerLevelPath,
            GlobalFeatureDefinition = new FeatureDefinition<HidePlayerLevelFeatureData>()
            {
                Status = FeatureStatus.Enabled,
                Data = new HidePlayerLevelFeatureData()
                {
                    DataSource = FeatureDataSource.Backup,
                    HidePlayerLevel = 1,
                }
            }
        };

        /// <summary>
        /// Title-data keys. InterstitialPath and StoreProductsPath are prefixes that
        /// MakePropertyPath joins with an enum name. All the others are used as-is and are also the
        /// Ids of the backups, so stored and backup Ids share one format. StoreProductsPath has no
        /// backup feature.
        /// </summary>
        private const string InterstitialPath = "Ad.Interstitial";
        private const string ChestRewardPath = "Chest.Reward";
        private const string AlwaysOnlinePath = "Popup.AlwaysOnline";
        private const string ChestRerollPath = "Chest.Reroll";
        private const string StoreProductsPath = "Store.DynamicProducts";
        private const string ReviewRequestPath = "Review.Request";
        private const string GauntletContinuePath = "Gauntlet.Continue";
        private const string BreadRefillPath = "Bread.Refill";
        private const string SkipStoryPath = "Skip.Story";
        private const string HidePlayerLevelPath = "Level.Hide";
        private const string ExtraFarmJobPath = "FarmJob.Extra";
        private const string BreadRewardedAdPath = "Bread.RewardedAd";
        private const string BoostedBattleRewardedAdPath = "BoostedBattle.RewardedAd";

        /// <summary>
        /// Finds the interstitial settings for one source. The saved list is searched first, then
        /// the backup list, each by whether the Id contains the enum name. For example, NextBattle
        /// matches "Ad.Interstitial.NextBattle".
        /// </summary>
        public BattleInterstitialFeatureData GetFeatureDefinition(InterstitialAdSource source)
        {
            var sourceString = source.ToString();
            var feature = SaveLoadManager.Instance.CurrentFeatureData.BattleInterstitialFeatures
               .FirstOrDefault        (         f        => f.Id.Contains        (         sourceString        )      );
            // A default result means no saved entry was found, either because Initialize did not
            // store one or because it removed one that title data no longer has.
            if (EqualityComparer<Feature<BattleInterstitialFeatureData>>.Default.Equals(        feature,         default       ))
            {
                feature = _backupInterstitialFeatures.FirstOrDefault(f => f.Id.Contains(sourceString));
            }

            return feature.GetActiveFeatureDefinition();
        }
        /// <summary>
        /// Returns true as soon as any source's active definition has ShowAds set. Select is lazy,
        /// so later sources are not looked up after the first hit. If none match, FirstOrDefault
        /// yields a default struct whose ShowAds is false. With only backups in play, NextBattle
        /// makes this true.
        /// </summary>
        public bool IsInterstitialEnabled()
        {
            return Enum
                .GetValues       (         typeof       (         InterstitialAdSource        )      )
                .Cast<InterstitialAdSource>    (                                                )
                .Select(source => GetFeatureDefinition(source))
                .FirstOrDefault(def => def.ShowAds).ShowAds;
        }

        /// <summary>
        /// Resolved through GenericManager on every access rather than being cached, so each
        /// title-data or treatment read asks for the current instance.
        /// </summary>
        private PlayFabManager PlayFabManager => GenericManager<PlayFabManager>.Instance;

        void Awake()
        {
            // When InitializeSingleton fails, this instance stops here and logs nothing.
            if (!InitializeSingleton(this))
            {
                return;
            }

            // Logs only the built-in defaults; the remote values are logged later, one by one,
            // from CreateFeature during Initialize.
            Debug.Log($"Default backup features: {Environment.NewLine}");
            foreach (var feature in _backupInterstitialFeatures)
            {
                LogFeature(feature);
            }

            LogFeature(_backupChestRewardFeature);
            LogFeature(_backupAlwaysOnlineFeature);
            LogFeature(_backupChestRerollOnlineFeature);
            LogFeature(_backupReviewRequestFeature);
            LogFeature(_backupGauntletContinueFeature);
            LogFeature(_backupBreadRefillFeature);
            LogFeature(_backupSkipStoryFeature);
            LogFeature(_backupHidePlayerLevelFeature);
            LogFeature(_backupExtraFarmJobFeature);
            LogFeature(_backupBreadRewardedAdFeature);
            LogFeature(_backupBoostedBattleRewardedAdFeature);
        }
        
        /// <summary>
        /// Builds the key for one interstitial source, for example
        /// "Ad.Interstitial.ReturnToKingdom"; the backup list uses the same format.
        /// </summary>
        private string MakeInterstitialPath(InterstitialAdSource source)
        {
            return MakePropertyPath(InterstitialPath, source.ToString());
        }

        /// <summary>
        /// Builds the key for one store product, as "Store.DynamicProducts." followed by the
        /// IAPProduct name.
        /// </summary>
        private string MakeStoreProductPath(IAPProduct iapProduct)
        {
            return MakePropertyPath(StoreProductsPath, iapProduct.ToString());
        }

        /// <summary>
        /// Reads the global definition for the path from title data, using an empty
        /// FeatureDefinition&lt;T&gt; as the default. It reads the treatment value, using new T()
        /// as the default, and logs the combined feature before deciding.
        /// </summary>
        private Feature<T> CreateFeature<T>(string path) where T : struct
        {
            var feature = new Feature<T>()
            {
                Id = path,
                GlobalFeatureDefinition = GetGlobalFeatureDataOrDefault(path, new FeatureDefinition<T>()),
                TreatmentFeatureDefinition = GetTreatmentFeatureDataOrDefault(path, new T())
            };
            // Logging happens before the default check, so keys missing from title data are still
            // logged.
            LogFeature(feature);
            // Not in the title data: left default, so that the getters fall back to the backup feature.
            return feature.GlobalFeatureDefinition.IsDefault() ? default : feature;
        }

        private void LogFeature<T>(Feature<T> feature) where T : struct
        {
            Debug.Log($"Initialized : {feature}");
        }

        /// <summary>
        /// Keeps at most one entry per path in a list. Every old entry with this Id is removed
        /// first, then the new one is added only if it is not default. Calling Initialize again
        /// therefore replaces entries without duplicating them. A key that has disappeared from
        /// title data loses its stale entry, which lets the getters fall back.
        /// </summary>
        private void AddNewAndRemoveMatching<T>(List<Feature<T>> featureList,
            Feature<T> feature, string path) where T : struct
        {
            featureList.RemoveAll(f => f.Id == path);
            if (!feature.IsDefault())
            {
                featureList.Add(feature);
            }
        }

        /// <summary>
        /// Refreshes all shared feature data from remote values in a fixed sequence: the two
        /// interstitial sources, then the single features, then four store bundles. Single features
        /// are assigned directly, possibly as default. List features go through
        /// AddNewAndRemoveMatching so that other entries in the list survive.
        /// </summary>
        public void Initialize()
        {
            Debug.Log($"Features: {Environment.NewLine}");
            var path = MakeInterstitialPath(InterstitialAdSource.NextBattle);
            var path2 = MakeInterstitialPath(InterstitialAdSource.ReturnToKingdom);
            // Both interstitial entries share one list and are told apart only by their path.
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.BattleInterstitialFeatures, CreateFeature<BattleInterstitialFeatureData>(path), path);
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.BattleInterstitialFeatures, CreateFeature<BattleInterstitialFeatureData>(path2), path2);
            
            // The single features from here on overwrite their saved field. A key missing from
            // title data stores default, which the matching getter treats as "use the backup".
            path = ChestRewardPath;
            SaveLoadManager.Instance.CurrentFeatureData.ChestRewardFeatureData = CreateFeature<ChestRewardUnlockFeatureData>(path);

            path = AlwaysOnlinePath;
            SaveLoadManager.Instance.CurrentFeatureData.AlwaysOnlineFeatureData = CreateFeature<AlwaysOnlineFeatureData>(path);

            path = ChestRerollPath;
            SaveLoadManager.Instance.CurrentFeatureData.ChestRerollFeatureData = CreateFeature<ChestRerollFeatureData>(path);

            path = ReviewRequestPath;
            SaveLoadManager.Instance.CurrentFeatureData.ReviewRequestFeatureData = CreateFeature<ReviewRequestFeatureData>(path);

            path = GauntletContinuePath;
            SaveLoadManager.Instance.CurrentFeatureData.GauntletContinueFeatureData = CreateFeature<GauntletContinueFeatureData>(path);

            path = BreadRefillPath;
            SaveLoadManager.Instance.CurrentFeatureData.BreadRefillFeatureData = CreateFeature<BreadRefillFeatureData>(path);

            path = SkipStoryPath;
            SaveLoadManager.Instance.CurrentFeatureData.SkipStoryFeatureData = CreateFeature<SkipStoryFeatureData>(path);

            path = HidePlayerLevelPath;
            SaveLoadManager.Instance.CurrentFeatureData.HidePlayerLevelFeatureData = CreateFeature<HidePlayerLevelFeatureData>(path);

            path = ExtraFarmJobPath;
            SaveLoadManager.Instance.CurrentFeatureData.ExtraFarmJobFeatureData = CreateFeature<ExtraFarmJobFeatureData>(path);

            path = BreadRewardedAdPath;
            SaveLoadManager.Instance.CurrentFeatureData.BreadRewardedAdFeatureData = CreateFeature<BreadRewardedAdFeatureData>(path);

            path = BoostedBattleRewardedAdPath;
            SaveLoadManager.Instance.CurrentFeatureData.BoostedBattleRewardedAdFeatureData = CreateFeature<BoostedBattleRewardedAdFeatureData>(path);

            // Only these four bundles are refreshed; any other entries already in
            // StoreProductFeatures are left untouched by these calls.
            path = MakeStoreProductPath(IAPProduct.StarterBundleNew);
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures, CreateFeature<StoreProductFeatureData>(path), path);
            
            path = MakeStoreProductPath(IAPProduct.FollowUpBundle1New);
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures, CreateFeature<StoreProductFeatureData>(path), path);

            path = MakeStoreProductPath(IAPProduct.FollowUpBundle2New);
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures, CreateFeature<StoreProductFeatureData>(path), path);

            path = MakeStoreProductPath(IAPProduct.FollowUpBundle3New);
            AddNewAndRemoveMatching(SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures, CreateFeature<StoreProductFeatureData>(path), path);
        }
        
        /// <summary>
        /// Joins with a dot: ("Ad.Interstitial", "NextBattle") gives "Ad.Interstitial.NextBattle".
        /// </summary>
        private string MakePropertyPath(string basePath, string propertyName)
        {
            return $"{basePath}.{propertyName}";
        }

        /// <summary>
        /// Passes the key and fallback straight to PlayFabManager's treatment lookup.
        /// </summary>
        private T GetTreatmentFeatureDataOrDefault<T>(string variableName, T defaultValue = default(T)) where T : struct
        {
            return PlayFabManager.GetTreatmentValueOrDefault(variableName, defaultValue);
        }

        /// <summary>
        /// Passes the key and fallback straight to PlayFabManager's title-data lookup.
        /// CreateFeature supplies an empty definition, so whether the result is default shows
        /// whether the key was found.
        /// </summary>
        private FeatureDefinition<T> GetGlobalFeatureDataOrDefault<T>(string variableName,
            FeatureDefinition<T> defaultValue = default(FeatureDefinition<T>)) where T : struct
        {
            return PlayFabManager.GetTitleDataValueOrDefault(variableName, defaultValue);
        }

        /// <summary>
        /// Uses the saved chest reward feature when one was stored; otherwise it uses the backup.
        /// Either way the unlock type comes from the definition's GetUnlockType.
        /// </summary>
        public RewardUnlockType GetChestRewardUnlockType()
        {
            var chestRewardUnlockFeature = SaveLoadManager.Instance.CurrentFeatureData
                .ChestRewardFeatureData;
            if (!EqualityComparer<Feature<ChestRewardUnlockFeatureData>>.Default.Equals(chestRewardUnlockFeature,
                default))
            {
                return chestRewardUnlockFeature.GetActiveFeatureDefinition().GetUnlockType();
            }
            
            return _backupChestRewardFeature.GetActiveFeatureDefinition().GetUnlockType();
        }

        /// <summary>
        /// Despite its name, the local holds the whole saved reroll feature, not a count. The count
        /// comes from its active definition, or from the backup's value of 1.
        /// </summary>
        public int GetChestRerollCount()
        {
            var rerollCount = SaveLoadManager.Instance.CurrentFeatureData
                .ChestRerollFeatureData;
            if (!EqualityComparer<Feature<ChestRerollFeatureData>>.Default.Equals(rerollCount,
                default))
            {
                return rerollCount.GetActiveFeatureDefinition().RerollCount;
            }
            
            return _backupChestRerollOnlineFeature.GetActiveFeatureDefinition().RerollCount;
        }

        /// <summary>
        /// Gives the saved continue count when an entry was stored, or else the backup's value of
        /// 1.
        /// </summary>
        public int GetGauntletContinueCount()
        {
            var continueCount = SaveLoadManager.Instance.CurrentFeatureData
                .GauntletContinueFeatureData;
            if (!EqualityComparer<Feature<GauntletContinueFeatureData>>.Default.Equals(continueCount,
                default))
            {
                return continueCount.GetActiveFeatureDefinition().ContinueCount;
            }
            
            return _backupGauntletContinueFeature.GetActiveFeatureDefinition().ContinueCount;
        }

        /// <summary>
        /// Gives the saved refill flag when an entry was stored, or else the backup's value of
        /// true.
        /// </summary>
        public bool GetBreadRefill()
        {
            var breadRefill = SaveLoadManager.Instance.CurrentFeatureData
               .BreadRefillFeatureData;
            if (!EqualityComparer<Feature<BreadRefillFeatureData>>.Default.Equals(breadRefill,
                default))
            {
                return breadRefill.GetActiveFeatureDefinition().RefillBread;
            }
            
            return _backupBreadRefillFeature.GetActiveFeatureDefinition().RefillBread;
        }

        /// <summary>
        /// Gives the saved reward amount when an entry was stored, or else the backup's 35.
        /// </summary>
        public int GetBreadRewardedAdFeature()
        {
            var breadReward = SaveLoadManager.Instance.CurrentFeatureData
               .BreadRewardedAdFeatureData;
            if (!EqualityComparer<Feature<BreadRewardedAdFeatureData>>.Default.Equals(breadReward,
                default))
            {
                return breadReward.GetActiveFeatureDefinition().RewardAmount;
            }
            
            return _backupBreadRewardedAdFeature.GetActiveFeatureDefinition().RewardAmount;
        }

        /// <summary>
        /// Gives the saved skip flag when an entry was stored, or else the backup's value of true.
        /// </summary>
        public bool GetSkipStory()
        {
            var skipStory = SaveLoadManager.Instance.CurrentFeatureData
               .SkipStoryFeatureData;
            if (!EqualityComparer<Feature<SkipStoryFeatureData>>.Default.Equals(skipStory,
                default))
            {
                return skipStory.GetActiveFeatureDefinition().SkipStory;
            }
            
            return _backupSkipStoryFeature.GetActiveFeatureDefinition().SkipStory;
        }

        /// <summary>
        /// Gives the saved extra-farm-job flag when an entry was stored, or else the backup's value
        /// of true.
        /// </summary>
        public bool GetExtraFarmJob()
        {
            var extraFarm = SaveLoadManager.Instance.CurrentFeatureData
               .ExtraFarmJobFeatureData;
            if (!EqualityComparer<Feature<ExtraFarmJobFeatureData>>.Default.Equals(extraFarm,
                default))
            {
                return extraFarm.GetActiveFeatureDefinition().ExtraFarmJob;
            }
            
            return _backupExtraFarmJobFeature.GetActiveFeatureDefinition().ExtraFarmJob;
        }

        /// <summary>
        /// Gives the saved HidePlayerLevel value when an entry was stored, or else the backup's
        /// value of 1.
        /// </summary>
        public int GetHidePlayerLevel()
        {
            var hideLevel = SaveLoadManager.Instance.CurrentFeatureData
               .HidePlayerLevelFeatureData;
            if (!EqualityComparer<Feature<HidePlayerLevelFeatureData>>.Default.Equals(hideLevel,
                default))
            {
                return hideLevel.GetActiveFeatureDefinition().HidePlayerLevel;
            }
            
            return _backupHidePlayerLevelFeature.GetActiveFeatureDefinition().HidePlayerLevel;
        }

        /// <summary>
        /// Chooses between the saved always-online data and the backup, which has every flag off.
        /// It is shared by every location queried in ShouldForceOnline.
        /// </summary>
        private AlwaysOnlineFeatureData GetActiveAlwaysOnlineFeatureData()
        {
            var alwaysOnlineFeatureData = SaveLoadManager.Instance.CurrentFeatureData
                .AlwaysOnlineFeatureData;
            if (!EqualityComparer<Feature<AlwaysOnlineFeatureData>>.Default.Equals(alwaysOnlineFeatureData,
                default))
            {
                return alwaysOnlineFeatureData.GetActiveFeatureDefinition();
            }
            
            return _backupAlwaysOnlineFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Maps each of the four known locations to its flag. Any other value of the enum falls
        /// through to false.
        /// </summary>
        public bool ShouldForceOnline(AlwaysOnlineLocation location)
        {
            var activeFeature = GetActiveAlwaysOnlineFeatureData();
            switch (location)
            {
                case AlwaysOnlineLocation.Kingdom:
                    return activeFeature.ShowInKingdom;
                case AlwaysOnlineLocation.Store:
                    return activeFeature.ShowInStore;
                case AlwaysOnlineLocation.CastleBuilding:
                    return activeFeature.ShowInCastleBuilding;
                case AlwaysOnlineLocation.Battle:
                    return activeFeature.ShowInBattle;
            }

            return false;
        }

        /// <summary>
        /// Looks for a saved product whose active definition has the same Id as the requested
        /// bundle. With no match, it builds a backup on the spot that carries the bundle itself and
        /// uses its Id as the VariantId. There is no stored backup list for products.
        /// </summary>
        public StoreProductFeatureData GetStoreProductFeatureData(StoreProduct bundle)
        {
            var bundleId = bundle.GetId();
            var featureDefinition = SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures
               .FirstOrDefault        (         feature        => feature.GetActiveFeatureDefinition().Product.GetId() == bundleId      );
            if (featureDefinition.IsDefault())
            {
                return new StoreProductFeatureData()
                {
                    Product= bundle,
                    DataSource = FeatureDataSource.Backup,
                    VariantId = bundle.GetId()
                };
            }
            return featureDefinition.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Projects only the saved product entries, with no backups added, so it yields an empty
        /// sequence when Initialize stored none.
        /// </summary>
        public IEnumerable<StoreProductFeatureData> GetStoreProductFeatures()
        {
            return SaveLoadManager.Instance.CurrentFeatureData.StoreProductFeatures
               .Select        (         spf        => spf.GetActiveFeatureDefinition        (                )      );
        }

        /// <summary>
        /// Returns the whole active data for the review request, or the backup thresholds when the
        /// saved entry is default.
        /// </summary>
        public ReviewRequestFeatureData GetReviewRequestFeature()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.ReviewRequestFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupReviewRequestFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetGauntletContinueCount, but returns the whole data instead of only
        /// the count.
        /// </summary>
        public GauntletContinueFeatureData GetGauntletContinueFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.GauntletContinueFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupGauntletContinueFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetBreadRefill, but returns the whole data instead of only the flag.
        /// </summary>
        public BreadRefillFeatureData GetBreadRefillFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.BreadRefillFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupBreadRefillFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetBreadRewardedAdFeature, but returns the whole data instead of only
        /// the amount.
        /// </summary>
        public BreadRewardedAdFeatureData GetBreadRewardedAdFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.BreadRewardedAdFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupBreadRewardedAdFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetSkipStory, but returns the whole data instead of only the flag.
        /// </summary>
        public SkipStoryFeatureData GetSkipStoryFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.SkipStoryFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupSkipStoryFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetExtraFarmJob, but returns the whole data instead of only the flag.
        /// </summary>
        public ExtraFarmJobFeatureData GetExtraFarmJobFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.ExtraFarmJobFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupExtraFarmJobFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// Same fallback as GetHidePlayerLevel, but returns the whole data instead of only the
        /// value.
        /// </summary>
        public HidePlayerLevelFeatureData GetHidePlayerLevelFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.HidePlayerLevelFeatureData;
            if (!feature.IsDefault())
            {
                return feature.GetActiveFeatureDefinition();
            }
            return _backupHidePlayerLevelFeature.GetActiveFeatureDefinition();
        }

        /// <summary>
        /// The only getter for the boosted battle rewarded ad. It falls back to the backup, where
        /// Active is true, when the saved entry is default.
        /// </summary>
        public BoostedBattleRewardedAdFeatureData GetBoostedBattleRewardedAdFeatureData()
        {
            var feature = SaveLoadManager.Instance.CurrentFeatureData.BoostedBattleRewardedAdFeatureData;
            if (!EqualityComparer<Feature<BoostedBattleRewardedAdFeatureData>>.Default.Equals(feature,
                default))
            {
                return feature.GetActiveFeatureDefinition();
            }
            
            return _backupBoostedBattleRewardedAdFeature.GetActiveFeatureDefinition();
        }
    }
}
