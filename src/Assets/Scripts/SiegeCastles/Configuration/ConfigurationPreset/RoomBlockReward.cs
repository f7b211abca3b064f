/*
 * Reward asset that grants one room block of a chosen material. Item data and sprite are looked up
 * in ItemDataStore by material, and the name key comes from that item data.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/RoomBlockReward")]
    public class RoomBlockReward : InventoryRewardBase
    {
        public BlockMaterial Material;

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.RoomBlockData(Material);
        }

        public override LocalizationKey GetNameKey() => GetItemData().ItemNameKey;

        public override Sprite GetSprite()
        {
            return ItemDataStore.Reference.RoomBlockSprite(Material, false);
        }

        public override void AddRewardToInventory()
        {
            // Adds a fixed count of one that is not read from GetRewardAmount. The two true flags
            // pass to InventoryManager unchanged.
            GenericManager<InventoryManager>.Instance.AddRoomBlock(1, Material, true, true);
        }
    }
}
