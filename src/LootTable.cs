/*
 * Loot table asset that nests other tables and draws weighted random rewards.
 * GetUniqueLootTableItems flattens the tree into fresh entries, each tagged with the sampling
 * strategy of its own table. GetRewards draws from that list and changes entries between draws
 * according to each entry's strategy. The two value methods estimate hard currency worth from the
 * same list, one exactly and one by simulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/LootTable")]
    public class LootTable : ScriptableObject
    {
        /// <summary>
        /// Null slots here are skipped when flattening.
        /// </summary>
        [SerializeField]
        private List<LootTable> _childLootTables;

        [SerializeField]
        private List<LootTableItem> _items;

        [Header("Sampling strategy. Check tooltip for details")]
        [SerializeField]
        [Tooltip("Sampling strategy for an item sampled from this (sub)loottable. Only affects loottables that have items directly, instead of collective parent loottables. Unique sampling removes occurances from ALL (sub) loottables. Sampling with replacement removes one item from only that specific (sub) loottable")]
        private LootTableSamplingStrategy _samplingStrategy;

        /// <summary>
        /// Own items are copied into new entries, so weight changes made while drawing never touch
        /// _items; child entries are appended recursively and keep their own strategy.
        /// </summary>
        public List<LootTableItemWrapper> GetUniqueLootTableItems()
        {
            var allUniqueItems = new List<LootTableItemWrapper>();

            // Has items
            allUniqueItems.AddRange(_items.Select(item => new LootTableItemWrapper
            {
                Item = new LootTableItem { RewardItem = item.RewardItem, Weight = item.Weight },
                SamplingStrategy = _samplingStrategy
            }));

            // Final loottable branches
            foreach (var lootTable in _childLootTables)
            {
                if (lootTable == null)
                {
                    // Should not happen, invalid loottables
                    continue;
                }

                allUniqueItems.AddRange(lootTable.GetUniqueLootTableItems());
            }

            return allUniqueItems;
        }

        public List<RewardItemBase> GetRewards(int quantityOfRewards = 1)
        {
            var rewards = new List<RewardItemBase>();
            var items = GetUniqueLootTableItems();

            if (GenericManager<QuestManager>.Instance != null &&
                !GenericManager<QuestManager>.Instance.ShouldDropFragmentsFromChest())
            {
                // Without a quest manager, fragment entries stay in the pool.
                items.RemoveAll(item => item.Item.RewardItem.RewardType == ChestRewardType.MainQuestFragment);
            }

            for (int i = 0; i < quantityOfRewards; i++)
            {
                var item = items.RandomElementByWeight(wrapper => wrapper.Item.Weight);
                // A null pick is skipped, not retried, so fewer rewards than requested can return.
                if (item != null)
                {
                    rewards.Add(item.Item.RewardItem);

                    if (item.SamplingStrategy == LootTableSamplingStrategy.WithoutReplacement)
                    {
                        // Example: an entry of weight 3 drawn once competes with weight 2 on the
                        // next draw.
                        item.Item.Weight -= 1;
                    }
                    else if (item.SamplingStrategy == LootTableSamplingStrategy.Unique)
                    {
                        // Matches by reward reference across all sub tables, so that reward cannot
                        // repeat in this call.
                        items.RemoveAll(other => other.Item.RewardItem == item.Item.RewardItem);
                    }
                }
            }

            return rewards;
        }

        public float ExpectedSingleItemHardCurrencyValue()
        {
            var expectedValue = 0f;

            var items = GetUniqueLootTableItems();
            // Null-reward entries still count here, diluting the value. Example: weights 1 and 3
            // at prices 10 and 20 give 10*0.25 + 20*0.75 = 17.5.
            var totalWeights = items.Sum(wrapper => wrapper.Item.Weight);
            foreach (var item in items)
            {
                if (item.Item.RewardItem != null)
                {
                    var probability = item.Item.Weight / (float)totalWeights;
                    var hardCurrencyValue = item.Item.RewardItem.GetChestHardCurrencyPrice();
                    expectedValue += hardCurrencyValue * probability;
                }
            }

            return expectedValue;
        }

        [Obsolete("DO NO RUN THIS FROM GAME")]
        // Used for balancing. If testing card chest rewards for example remove card rewards or other heavily weighted rewards from castle chest before using the function
        public float EmpiricalChestHardCurrencyExpectedValue(int chests, int quantity, int rerolls = 0)
        {
            // The threshold is the simulated average with one fewer reroll, found recursively;
            // with no rerolls it is 0.
            var excpectedValue = rerolls == 0 ? 0 : EmpiricalChestHardCurrencyExpectedValue(chests, quantity, rerolls - 1);

            float sumExpectedValue = 0f;

            for (int i = 0; i < chests; i++)
            {
                var chestTreasureValue = 0f;
                var rerollLeft = rerolls;

                do
                {
                    chestTreasureValue = 0;

                    foreach (var item in GetRewards(quantity))
                    {
                        chestTreasureValue += item.GetChestHardCurrencyPrice();
                    }

                    // A roll at or above the threshold is kept; otherwise rerolls continue while
                    // any remain, and the final roll is kept even if lower.
                    if (chestTreasureValue >= excpectedValue)
                    {
                        break;
                    }

                    rerollLeft--;
                } while (rerollLeft >= 0);

                sumExpectedValue += chestTreasureValue;
            }

            // Average kept value per chest.
            return sumExpectedValue / chests;
        }
    }
}
