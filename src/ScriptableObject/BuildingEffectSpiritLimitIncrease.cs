/*
 * Building effect asset whose SpiritIncrease returns 0 for every tier and subtier.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BuildingEffectSpiritLimitIncrease : BuildingEffectBase
    {
        public int SpiritIncrease(int tier, int subtier)
        {
            return 0;
        }
    }
}
