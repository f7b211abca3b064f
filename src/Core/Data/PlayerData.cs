/*
 * Serializable save record of player progress, ownership, settings and timestamps for ad and
 * reward timers; it holds data only, apart from IsDeveloper, which is computed on read from the
 * PlayFab manager's tags.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using UnityUtilities;

namespace SiegeCastles
{
    [Serializable]
    public class PlayerData
    {
        public int PlayerLevel = 0;
        public int WinStreak;
        public int LongestWinStreak;
        /// <summary>
        /// Stored as int rather than bool; both start at 0 for a new record.
        /// </summary>
        public int ActivateFirstTutorial = 0;
        public int PrivacyPolicyAccepted = 0;
        public IslandTheme CurrentIslandTheme;
        public AvatarType CurrentAvatarType;
        public SystemLanguage SelectedLanguage = SystemLanguage.English;
        /// <summary>
        /// A new record starts with one blueprint, while CurrentCastleBlueprint defaults to 0.
        /// </summary>
        public int AmountOfCastleBlueprints = 1;
        public int CurrentCastleBlueprint;
        public DateTime FirstTimePlayingTimestamp;
        /// <summary>
        /// new DateTime() is DateTime.MinValue, the same as the unset default of the other DateTime
        /// fields.
        /// </summary>
        public DateTime LastTimeVisitedKingdomScreenBreadRefill = new DateTime();
        public DateTime LastTimeVisitedKingdomScreenBoostedBattle = new DateTime();
        public int AmountOfBreadRefillAdsWatched;
        public int AmountOfBoostedBattleAdsWatched;
        public bool BoostedBattleActivated;
        public int MatchesPlayed = 0;
        public DateTime LastTimeGotBattlePointsTimestamp = new DateTime();
        public DateTime GoldFromBattleTimestamp = new DateTime();
        public int GoldFromBattleCounter = 0;
        public string PlayerName;
        public DateTime LastTimeFetchedAFKRewardsTimestamp = new DateTime();
        public DateTime LastTimeShowedEventPopup = new DateTime();
        /// <summary>
        /// Both volumes default to 0.75 for a new record.
        /// </summary>
        public float MusicVolume = 0.75f;
        public float SFXVolume = 0.75f;
        public List<IslandTheme> OwnedIslandThemes = new List<IslandTheme>();
        public List<AvatarType> OwnedAvatars = new List<AvatarType>();
        
        public List<QuestProgression> QuestProgressions = new List<QuestProgression>();
        public bool QuestPanelToggle = false;

        public List<QuestFragmentPossession> QuestFragmentsOwned = new List<QuestFragmentPossession>();

        public bool Tutorial2Completed = false;

        /// <summary>
        /// Not serialized; returns false when no PlayFabManager instance exists, otherwise whether
        /// the player carries the Developer tag.
        /// </summary>
        [JsonIgnore]
        public bool IsDeveloper => GenericManager<PlayFabManager>.Instance != null && GenericManager<PlayFabManager>.Instance.HasTag("Developer");
    }
}
