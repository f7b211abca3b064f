/*
 * Decoration reward asset: its type and tier key the item data and sprite lookups in the shared
 * item data store, and its name key is read from that item data.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/DecorationReward")]
    public class DecorationReward : InventoryRewardBase
    {
        public Decoration DecorationType;

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.DecorationData(DecorationType, Tier);
        }

        public override LocalizationKey GetNameKey()
        {
            return GetItemData().ItemNameKey;
        }

        public override Sprite GetSprite()
        {
            return ItemDataStore.Reference.DecorationSprite(DecorationType, Tier);
        }

        public override void AddRewardToInventory()
        {
            // Each call grants exactly one decoration and requests a save.
            UnityUtilities.GenericManager<InventoryManager>.Instance.AddDecoration(quantity: 1, 
                Tier, 
                DecorationType, 
                updateExistingCells: true, 
                save: true);
        }
    }
}
