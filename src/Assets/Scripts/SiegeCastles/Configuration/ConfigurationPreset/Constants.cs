/*
 * Holds tunable gameplay numbers as a Unity asset. Reference returns the instance held by the
 * running StateManager's ConfigurationPreset, so code can read them without a direct asset link.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class Constants : ScriptableObject
    {
        /// <summary>
        /// Resolves through the StateManager singleton on every access, so it works only once that
        /// manager and its preset exist.
        /// </summary>
        public static Constants Reference => GenericManager<StateManager>.Instance.ConfigurationPreset.Constants;

        public int MaxTreasurePointsBase;

        public float MinutesUntilGamePointsAddition;

        public int HoursToMaxedGamePoints;

        public int MaxSpiritPointsBase;

        public int MinimumBattlePointsToBattle;

        public int MaxGoldPerDayFromBattle;

        public int AdsPerChestOffer;

        [Tooltip("value in hours")]
        public int ChestOfferCooldown;

        [Space]
        public float MinDragThreshold;
    }
}
