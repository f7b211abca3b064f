/*
 * Stored form of one rolled chest reward: type, tier and amount, which ChestData.Validate checks
 * against the loot table. Claim and purchase-route flags are held as properties.
 */
using System;
using System.Data.Common;
using Newtonsoft.Json;

namespace SiegeCastles
{
    [Serializable]
    public class RewardItemWrapper
    {
        public ChestRewardType RewardType;
        public int Tier;
        public int Amount;

        public bool Claimed { get; set; }
        public bool AdReward { get; set; }
        public bool HCReward { get; set; }
    }
}
