/*
 * Asset defining one job: identifier, type and group type, duration in seconds, selection weight,
 * reward, icon, localization keys, star rating and guaranteed experience.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class JobSettings : ScriptableObject
    {
        public JobIdentifier JobIdentifier;
        public JobType JobType;
        public JobType GroupType;
        public int LengthInSeconds;
        /// <summary>
        /// Copied into JobSettingsWrapper.Weight and used as the draw weight when JobSettingsGroup
        /// picks weighted jobs.
        /// </summary>
        public int JobWeight;
        public JobReward JobReward;
        public Sprite JobIcon;
        public LocalizationKey JobNameKey;
        public LocalizationKey JobDescriptionKey;
        public LocalizationKey JobResultDescriptionKey;
        public LocalizationKey JobFailedDescriptionKey;
        public int JobStarRating;
        public int JobGuaranteedExperience;
    }
}
