/*
 * Reward asset that grants one weapon of a given type at the inherited Tier; its data and sprite
 * come from ItemDataStore by type and tier.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/WeaponReward")]
    public class WeaponReward : InventoryRewardBase
    {
        public TowerTopArmStatus WeaponType;

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier);
        }

        public override LocalizationKey GetNameKey() => GetItemData().ItemNameKey;

        public override Sprite GetSprite()
        {
            return ItemDataStore.Reference.WeaponSprite(WeaponType, Tier, false);
        }

        public override void AddRewardToInventory()
        {
            // Grants one weapon, with the count fixed at one. The two nulls and two trues pass
            // straight to AddWeapon.
            GenericManager<InventoryManager>.Instance.AddWeapon(1, Tier, WeaponType, null, null, true, true);
        }
    }
}
