/*
 * Lists the castles of a gauntlet, each a text asset with its own reward type and amount, next to
 * a configuration-wide reward type and amount. The index getters read straight from the Castles
 * array.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public class GauntletCastle
    {
        public TextAsset Castle;
        public ResourceType GauntletRewardType;
        public int GauntletRewardAmount;
    }

    [CreateAssetMenu]
    public class GauntletConfiguration : ScriptableObject
    {
        public ResourceType GauntletRewardType;
        public int GauntletRewardAmount;
        public GauntletCastle[] Castles;

        /// <summary>
        /// The index must lie within Castles; none of these getters clamp it.
        /// </summary>
        public TextAsset GetGauntletCastle(int index)
        {
            return Castles[index].Castle;
        }
        public ResourceType GetGauntletRewardType(int index)
        {
            return Castles[index].GauntletRewardType;
        }
        public int GetGauntletRewardAmount(int index)
        {
            return Castles[index].GauntletRewardAmount;
        }
    }
}
