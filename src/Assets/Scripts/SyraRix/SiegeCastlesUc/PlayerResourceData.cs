/*
 * Serializable store of the player's resource counts and hard-currency change records; the gem
 * balance is not stored but read live from PlayFab.
 */
namespace SiegeCastles
{
    using EventSourcing;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using PlayFab;
    using PlayFab.ClientModels;
    using UnityEngine;
    using UnityUtilities;

    [System.Serializable]
    public class PlayerResourceData
    {
        /// <summary>
        /// Currency code passed to PlayFabManager to read the gem balance.
        /// </summary>
        public const string HcKey = "HC";

        public int SpiritPoints;

        public int ChestPoints;

        public int Experience;

        public int UnverifiedGemCount;

        public int Gold;

        public int Scrap;

        [JsonIgnore]
        public int Gems => PlayFabManager.Instance == null ? 0 : PlayFabManager.Instance.GetVirtualCurrencyBalance(HcKey);

        public List<HardCurrencyChange> NotResolvedHardCurrencyChanges = new List<HardCurrencyChange>();

        /// <summary>
        /// Newtonsoft serialization skips this dictionary but keeps the unresolved list.
        /// </summary>
        [JsonIgnore] 
        public Dictionary<Guid, HardCurrencyChange> ResolvedHardCurrencyChanges = new Dictionary<Guid, HardCurrencyChange>();
    }
}
