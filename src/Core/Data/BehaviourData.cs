/*
 * Serializable player-behaviour record: notification and rating flags and times, unsent analytics
 * event requests, and names of unique and progression events already sent; JsonIgnore fields are
 * skipped by Newtonsoft JSON, so they do not survive a JSON round trip.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using Newtonsoft.Json;

namespace SiegeCastles
{
    [System.Serializable]
    public class BehaviourData
    {
        public bool DiscordNotificationShown = false;
        [JsonIgnore]
        public System.DateTime FirstLoginTimestamp;
        public bool HasGivenRating = false;
        public System.DateTime LastRatingPopupShown = new System.DateTime();
        [JsonIgnore]
        public bool HasBattledInThisSession = false;

        public List<WriteClientPlayerEventRequest> UnsentEvents = new List<WriteClientPlayerEventRequest>();
        public List<string> SentUniqueEvents = new List<string>();
        public List<string> SentProgressionEvents = new List<string>();
    }
}
