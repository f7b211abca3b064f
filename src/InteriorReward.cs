/*
 * Interior reward asset: the chosen interior type and tier key both the item data and sprite
 * lookups in the shared item data store, and the name comes from that item data.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/InteriorReward")]
    public class InteriorReward : InventoryRewardBase
    {
        public RoomInterior InteriorType;

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.InteriorData(InteriorType, Tier);
        }

        public override LocalizationKey GetNameKey()
        {
            return GetItemData().ItemNameKey;
        }

        public override Sprite GetSprite()
        {
            return ItemDataStore.Reference.InteriorSprite(InteriorType, Tier);
        }

        public override void AddRewardToInventory()
        {
            // Each call adds exactly one interior of this tier and requests a save.
            UnityUtilities.GenericManager<InventoryManager>.Instance.AddInterior(quantity: 1, 
                Tier, 
                InteriorType, 
                updateExistingCells: true, 
                save: true);
        }
    }
}
