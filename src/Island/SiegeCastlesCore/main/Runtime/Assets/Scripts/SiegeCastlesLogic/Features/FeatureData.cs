using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public class FeatureData {
        //Add your new public properties and subclasses here to get the properties sent from the server
        //Public properties that should be ignored by the serializer should use the JsonIgnore attribute
        //Optionally use the .ToString() method to create a human readable format of the feature
        public Feature<ChestRewardUnlockFeatureData> ChestRewardFeatureData;

        /// <summary>
        /// Initialized so the list is not null when the JSON omits it.
        /// </summary>
        public List<Feature<BattleInterstitialFeatureData>> BattleInterstitialFeatures = new List<Feature<BattleInterstitialFeatureData>>();
        public Feature<AlwaysOnlineFeatureData> AlwaysOnlineFeatureData;
        public Feature<ChestRerollFeatureData> ChestRerollFeatureData;
        public Feature<ReviewRequestFeatureData> ReviewRequestFeatureData;
        /// <summary>
        /// Newtonsoft skips JsonIgnore members in both directions, so these stay at their defaults
        /// unless code sets them.
        /// </summary>
        [JsonIgnore]
        public Feature<GauntletContinueFeatureData> GauntletContinueFeatureData;
        [JsonIgnore]
        public Feature<BreadRefillFeatureData> BreadRefillFeatureData;
        [JsonIgnore]
        public Feature<SkipStoryFeatureData> SkipStoryFeatureData;
        [JsonIgnore]
        public List<Feature<StoreProductFeatureData>> StoreProductFeatures = new List<Feature<StoreProductFeatureData>>();
        [JsonIgnore]
        public Feature<HidePlayerLevelFeatureData> HidePlayerLevelFeatureData;
        [JsonIgnore]
        public Feature<ExtraFarmJobFeatureData> ExtraFarmJobFeatureData;
        [JsonIgnore]
        public Feature<BreadRewardedAdFeatureData> BreadRewardedAdFeatureData;
        [JsonIgnore]
        public Feature<BoostedBattleRewardedAdFeatureData> BoostedBattleRewardedAdFeatureData;
    }
}
