/*
 * Per-building configuration asset holding type, mode, unlock requirements, description key,
 * effects and an ordered list of tier settings. GetNameKey resolves the name key for a tier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BuildingSettings : ScriptableObject
    {
        public BuildingType BuildingType;
        public BuildingMode BuildingMode;

        public List<Unlock> RequiredToUnlock;

        [LocalizationKey]
        public LocalizationKey DescriptionKey;
        public LocalizationKey GetNameKey(int tier)
        {
            // An out-of-range tier makes the list indexer throw; the catch falls back to the first
            // tier's name key. With no tiers at all it yields LocalizationKey.None.
            try
            {
                return Tiers[tier].BuildingNameInCurrentTierKey;
            }
            catch
            {
                BuildingTierSettings defaultSettings = Tiers.FirstOrDefault();
                if (defaultSettings == null)
                {
                    return LocalizationKey.None;
                }
                return defaultSettings.BuildingNameInCurrentTierKey;
            }
        }

        public List<BuildingEffectBase> Effect = new List<BuildingEffectBase>();
        public List<BuildingTierSettings> Tiers = new List<BuildingTierSettings>();

    }
}
