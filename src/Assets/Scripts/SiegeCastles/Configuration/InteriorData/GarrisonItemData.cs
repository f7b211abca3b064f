/*
 * Interior item data that adds a maximum troop count for the garrison.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class GarrisonItemData : InteriorItemData
    {
        [Tooltip("Garrison quantity")]
        public int MaxTroopQuantity;
    }
}
