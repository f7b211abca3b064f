/*
 * Building effect asset that maps a building tier to a worker increase.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BuildingEffectWorkerIncrease : BuildingEffectBase
    {
         public int WorkerIncrease(int tier)
        {
            // Tiers 0 through 5 give 1, 2, 4, 7, 12 and 20; any other tier, including a negative
            // one, gives 0.
            switch (tier)
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 4;
                case 3:
                    return 7;
                case 4:
                    return 12;
                case 5:
                    return 20;
                default:
                    return 0;
            }
        }
    }
}
