/*
 * Job reward asset: a reward type and mode, a base value, reward items, a list of success
 * probabilities and items given when the job fails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class JobReward : ScriptableObject
    {
        public JobRewardType JobRewardType;
        public JobRewardMode JobRewardMode;

        public int JobRewardValue;
        public List<RewardItemBase> JobRewardItems;
       
        [Tooltip("Probabilities to workers getting the job done")]
        public List<int> JobProbabilities = new List<int>();

        public List<RewardItemBase> JobFailRewards;

        /// <summary>
        /// Experience rewards pass the base value through
        /// ResourceManager.ExperienceGainedFromTavern; every other reward type returns
        /// JobRewardValue unchanged.
        /// </summary>
        public int GetRewardValue()
        {
            if (JobRewardType == JobRewardType.ExperienceReward)
            {
                return GenericManager<ResourceManager>.Instance.ExperienceGainedFromTavern(JobRewardValue);
            }

            return JobRewardValue;
        }
    }
}
