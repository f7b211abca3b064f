/*
 * Asset holding a subtier's base upgrade time in seconds, an upgrade time multiplier and a reward
 * description key.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BuildingSubTierSettings : ScriptableObject
    {
        public int SubTierUpgradeBaseTimeSeconds;
        public int SubtierUpgradeTimeMultiplier;
        public LocalizationKey UpgradeRewardDescriptionKey;
    }
}
