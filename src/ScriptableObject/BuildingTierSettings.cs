/*
 * Asset describing one building tier: whether it can upgrade further, that upgrade's gold cost and
 * time, its job group, subtier settings, name, reward text and icon.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BuildingTierSettings : ScriptableObject
    {
        public bool UpgradeableToNextTier;
        public int UpgradeGoldCost;
        public int UpgradeTimeInSeconds;

        /// <summary>
        /// The inspector slider limits the level requirement to 0 through 5.
        /// </summary>
        [Range(0, 5)]
        public int TierUpgradeLevelRequirement;
        public JobSettingsGroup JobSettingsGroup;
        public BuildingSubTierSettings SubTierSettings;
        public LocalizationKey BuildingNameInCurrentTierKey;
        public LocalizationKey UpgradeRewardDescriptionKey;
        public Sprite IconInCurrentTier;
    }
}
