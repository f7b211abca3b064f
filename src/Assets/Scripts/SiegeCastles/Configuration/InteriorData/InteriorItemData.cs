/*
 * Base item data for room interiors, adding the inventory item a merge produces.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class InteriorItemData : BaseItemData
    {
        public InteriorInventoryItem MergeProduct;
    }
}
