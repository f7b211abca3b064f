/*
 * Base for rewards backed by an item definition: subclasses supply the item data, and the chest
 * price is read from it.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

namespace SiegeCastles
{
    public abstract class InventoryRewardBase : RewardItemBase
    {
        public abstract BaseItemData GetItemData();

        public override int GetChestHardCurrencyPrice()
        {
            BaseItemData itemData = GetItemData();
            if (itemData != null)
            {
                return itemData.ChestHardCurrencyCost;
            }

            // When item data is missing, the reward is logged as an error and priced at 20.
            Debug.LogError($"Chest hard currency not configured for {this}");
            return 20;
        }
    }
}
