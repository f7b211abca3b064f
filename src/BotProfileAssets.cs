/*
 * Holds six editor-assigned arrays of AI agent profiles, one per tier, as a Unity asset created
 * from the asset menu, and returns a random profile from one tier. The tier comes from one of four
 * overloads: a Tier enum value, a lowercase string, a string cut from a text asset's name, or a
 * difficulty computed from power score and win streak. The asset-name overload forwards to the
 * string overload, and unmatched tiers fall back to the tier 1 array.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BotProfileAssets : ScriptableObject
    {
        public AiAgentProfile[] Tier1AiProfiles;

        public AiAgentProfile[] Tier2AiProfiles;

        public AiAgentProfile[] Tier3AiProfiles;

        public AiAgentProfile[] Tier4AiProfiles;

        public AiAgentProfile[] Tier5AiProfiles;

        public AiAgentProfile[] Tier6AiProfiles;

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so each pick indexes 0 to Length-1;
        /// an empty array makes the range return 0 and the indexing throw.
        /// </summary>
        public AiAgentProfile GetRandomSpecificTierAI(Tier tier)
        {
            switch (tier)
            {
                case Tier.Tier1: return Tier1AiProfiles[UnityEngine.Random.Range(0, Tier1AiProfiles.Length)];

                case Tier.Tier2: return Tier2AiProfiles[UnityEngine.Random.Range(0, Tier2AiProfiles.Length)];

                case Tier.Tier3: return Tier3AiProfiles[UnityEngine.Random.Range(0, Tier3AiProfiles.Length)];

                case Tier.Tier4: return Tier4AiProfiles[UnityEngine.Random.Range(0, Tier4AiProfiles.Length)];

                case Tier.Tier5: return Tier5AiProfiles[UnityEngine.Random.Range(0, Tier5AiProfiles.Length)];

                case Tier.Tier6: return Tier6AiProfiles[UnityEngine.Random.Range(0, Tier6AiProfiles.Length)];

                // Enum values outside Tier1 to Tier6, such as a cast integer, fall back to tier 1.
                default: return Tier1AiProfiles[UnityEngine.Random.Range(0, Tier1AiProfiles.Length)];
            }
        }


        [System.Obsolete("Old AI")]
        public AiAgentProfile GetRandomSpecificTierAI(TextAsset castleAsset)
        {
            // The third underscore-separated part of the asset name is taken as the tier, so a
            // name like a_b_tier3 yields "tier3"; a name with fewer than two underscores makes
            // split[2] throw.
            string[] split = castleAsset.name.Split('_');
            string tier = split[2];

            return GetRandomSpecificTierAI(tier);
        }

        [System.Obsolete("Old AI")]
        public AiAgentProfile GetRandomSpecificTierAI(string tier)
        {
            // Matching is exact and case-sensitive, so "Tier3" misses every case and takes the
            // logged tier 1 default.
            switch (tier)
            {
                case "tier1": return Tier1AiProfiles[UnityEngine.Random.Range(0, Tier1AiProfiles.Length)];

                case "tier2": return Tier2AiProfiles[UnityEngine.Random.Range(0, Tier2AiProfiles.Length)];

                case "tier3": return Tier3AiProfiles[UnityEngine.Random.Range(0, Tier3AiProfiles.Length)];

                case "tier4": return Tier4AiProfiles[UnityEngine.Random.Range(0, Tier4AiProfiles.Length)];

                case "tier5": return Tier5AiProfiles[UnityEngine.Random.Range(0, Tier5AiProfiles.Length)];

                case "tier6": return Tier6AiProfiles[UnityEngine.Random.Range(0, Tier6AiProfiles.Length)];

                default:
                    Debug.Log("GetRandomSpecificTierAI : default");
                    return Tier1AiProfiles[UnityEngine.Random.Range(0, Tier1AiProfiles.Length)];
            }
        }

        public AiAgentProfile GetRandomSpecificTierAI(int powerScore, int winStreak)
        {
            // Each win in the streak adds 35 points and each tier spans 100 points: powerScore 130
            // with winStreak 2 gives 200, which is not below 200 and so selects tier 3; negative
            // totals land in tier 1 and 500 or more in tier 6.
            int specificAIDifficulty = powerScore + (35 * winStreak);

            if (specificAIDifficulty < 100) //tier1
            {
                return Tier1AiProfiles[UnityEngine.Random.Range(0, Tier1AiProfiles.Length)];
            }
            else if (specificAIDifficulty < 200) //tier2
            {
                return Tier2AiProfiles[UnityEngine.Random.Range(0, Tier2AiProfiles.Length)];
            }
            else if (specificAIDifficulty < 300) //tier3
            {
                return Tier3AiProfiles[UnityEngine.Random.Range(0, Tier3AiProfiles.Length)];
            }
            else if (specificAIDifficulty < 400) //tier4
            {
                return Tier4AiProfiles[UnityEngine.Random.Range(0, Tier4AiProfiles.Length)];
            }
            else if (specificAIDifficulty < 500) //tier5
            {
                return Tier5AiProfiles[UnityEngine.Random.Range(0, Tier5AiProfiles.Length)];
            }
            else//tier6
            {
                return Tier6AiProfiles[UnityEngine.Random.Range(0, Tier6AiProfiles.Length)];
            }

        }

    }
}
