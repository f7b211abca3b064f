/*
 * Serializable flat record of player fields: level and win streaks, tutorial and privacy flags
 * held as ints, theme and avatar, castle blueprint counts, session and developer flags, several
 * timestamps, soft-currency offer state, a nested PlayerResourceData and string fields named Raw.
 */
namespace SiegeCastles
{
    using System;

    [System.Serializable]
    public class Player_Old
    {
        public int PlayerLevel;

        public int WinStreak;

        public int LongestWinStreak;

        public int ActivateFirstTutorial;

        public int PrivacyPolicyAccepted;

        public IslandTheme CurrentIslandTheme;

        public AvatarType CurrentAvatarType;

        public int CurrentCastleBlueprint;

        /// <summary>
        /// Starts at 1, as does SessionNumber, while other counters start at 0.
        /// </summary>
        public int AmountOfCastleBlueprints = 1;

        public DateTime FirstTimePlayingTimestamp;

        public int SessionNumber = 1;

        public bool IsDeveloper;

        public string CurrentChestData;

        /// <summary>
        /// The Raw strings start empty instead of null.
        /// </summary>
        public string RawPlayerCastlesData = string.Empty;

        public string RawInventoryData = string.Empty;

        public string RawKingdomData = string.Empty;

        public DateTime LastTimeGotBattlePointsTimestamp;

        public PlayerResourceData PlayerResources;

        public DateTime GoldFromBattleTimestamp;

        public int GoldFromBattleCounter;

        public bool HasPurchases;

        public DateTime CurrentSoftCurrencyOfferStartTimeStamp;

        public SoftCurrencyProduct CurrentSoftCurrencyOffer;

        public bool CurrentSoftCurrencyOfferHasBeenPurchased;

        public int CurrentSoftCurrencyOfferPrice;

        public bool CurrentSoftCurrencyOfferHasBeenSeen;

        public string RawTutorialAnalyticsDataSent = string.Empty;

        public string PlayerName;

        public DateTime LastTimeShutGameTimeStamp;
    }
}
