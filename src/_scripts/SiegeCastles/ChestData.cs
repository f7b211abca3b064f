/*
 * Serializable state for one chest: its rolled rewards, the slots the player picked, whether it is
 * open, its rarity and a reroll counter with a daily window. Open rolls three rewards from the
 * chest's loot table. Picks are recorded without duplicates. RerollChest counts a reroll, resets
 * the chest and reopens it. The loot table is the tutorial table while the first tutorial is
 * active, otherwise an explicit LootTable if one is set, otherwise the configured table for
 * Rarity. Validate repairs opened data by fixing zero amounts and rerolling rewards the table does
 * not contain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;
using System.Linq;

namespace SiegeCastles
{
    [Serializable]
    public class ChestData
    {
        public List<int> SelectedSlotIndices = new List<int>();

        public List<RewardItemWrapper> Rewards = new List<RewardItemWrapper>();
        public bool Opened;
        public int Reroll;
        public int Rarity;
        public DateTime RerollStartTimestamp;
        /// <summary>
        /// One day; readonly, so every instance uses the same window measured from
        /// RerollStartTimestamp.
        /// </summary>
        public readonly TimeSpan RerollRefreshInterval = new TimeSpan(1, 0, 0, 0);
        /// <summary>
        /// NonSerialized fields are runtime-only and are left out when the chest is serialized.
        /// </summary>
        [NonSerialized] public bool IsTutorial;
        [NonSerialized] public int Index;

        [NonSerialized] public ChestLootTable LootTable;

        // Constructor
        public ChestData(List<RewardItemWrapper> rewards, List<int> selectedSlotIndices)
        {
            Rewards = rewards;
            SelectedSlotIndices = selectedSlotIndices;
            Opened = false;
            Reroll = 0;
            Rarity = 0;
        }

        public ChestData()
        {
        }

        public bool ShouldRefreshRerolls(DateTime currentDateTime)
        {
            // Example: a start at midnight plus one day gives a deadline of the next midnight; the
            // result is true only when the current time is strictly past it.
            return currentDateTime > RerollStartTimestamp + RerollRefreshInterval;
        }

        public ChestLootTable GetLootTable()
        {
            // The tutorial table takes priority even over an explicitly set LootTable.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                return GenericManager<StateManager>.Instance.ConfigurationPreset.TutorialChestLootTable;
            }

            if (LootTable != null)
            {
                return LootTable;
            }
            else
            {
                return GenericManager<StateManager>.Instance.ConfigurationPreset.GetChestLootTable(Rarity);
            }
        }

        public bool Validate()
        {
            // A closed chest has no rewards to check, so it is reported as unchanged.
            if (!Opened)
            {
                return false;
            }

            var dirty = false;

            var lootTableItems = GetLootTable().GetUniqueLootTableItems().Select(item => item.Item.RewardItem);

            // GetLootTable already returns LootTable when it is set outside the tutorial, so this
            // only changes the result while the first tutorial is active. In that case rewards are
            // checked against LootTable instead of the tutorial table.
            if (LootTable != null)
            {
                lootTableItems = LootTable
                    .GetUniqueLootTableItems()
                    .Select(item => item.Item.RewardItem);
            }


            var wrongInitialization = false;

            foreach (RewardItemWrapper reward in Rewards)
            {
                // A zero amount is raised to 1, and the change is reported through the return
                // value.
                if (reward.Amount == 0)
                {
                    reward.Amount = 1;
                    dirty = true;
                }

                // Matching uses reward type and tier only; the amount is not compared. A single
                // unmatched reward rerolls all three rewards.
                if (!lootTableItems.Any(item =>
                    item.RewardType == reward.RewardType &&
                    item.Tier == reward.Tier))
                {
                    //Rewards are not in the loot table
                    wrongInitialization = true;
                }
            }

            if (wrongInitialization)
            {
                dirty = true;
                Rewards = RollRewards();
            }

            // True when any amount was fixed or the rewards were rerolled.
            return dirty;
        }

        public void Open()
        {
            // Opening twice keeps the existing rewards; RerollChest goes through Reset first so
            // that Open rolls again.
            if (Opened)
            {
                return;
            }

            Opened = true;
            Rewards = RollRewards();
            // Assigns a new list, so previous picks are dropped even when the field held none.
            SelectedSlotIndices = new List<int>();
        }

        public void AddSelectedRewardSlotIndex(int index)
        {
            if (!SelectedSlotIndices.Contains(index))
            {
                SelectedSlotIndices.Add(index);
            }
        }

        public void RerollChest()
        {
            // Order matters: Reset clears Opened; without it, Open would return early and no new
            // rewards would be rolled.
            Reroll++;
            Reset();
            Open();
        }

        public bool CanReroll()
        {
            // Example: an allowed count of 3 with Reroll 2 leaves 1, so the result is true; at
            // Reroll 3 it is false.
            return GenericManager<FeatureManager>.Instance.GetChestRerollCount() - Reroll > 0;
        }

        public void Reset()
        {
            Opened = false;
            Rewards.Clear();
            SelectedSlotIndices.Clear();

            IsTutorial = false;
        }

        private List<RewardItemWrapper> RollRewards()
        {
            if (LootTable != null)
            {
                // Requests three rewards from the table and converts each one into the saved
                // wrapper form.
                return LootTable
                    .GetRewards(3)
                    .Select(item => item.AsRewardItemWrapper())
                    .ToList();
            }

            return GetLootTable()
                .GetRewards(3)
                .Select(item => item.AsRewardItemWrapper())
                .ToList();
        }

        public void ResetRerolls()
        {
            Reroll = 0;
            // The start is floored to midnight, so the window ends at the next midnight of the
            // TimeManager clock, not 24 hours after this call.
            RerollStartTimestamp = TimeManager.GetCurrentTime().Date;
        }

        public TimeSpan GetRemainingTime(DateTime currentDateTime)
        {
            // Becomes negative once the deadline has passed, which is when ShouldRefreshRerolls
            // turns true.
            return (RerollStartTimestamp + RerollRefreshInterval) - currentDateTime;
        }
    }
}
