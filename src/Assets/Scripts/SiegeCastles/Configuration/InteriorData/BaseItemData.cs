/*
 * Shared fields for inventory items: localized name and description, power score cost, tier, merge
 * rules, chest price, scrap yield, base upgrade cost and item group.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class BaseItemData : ScriptableObject
    {
        public LocalizationKey ItemNameKey;
        public LocalizationKey DescriptionKey;
        
        public int PowerScoreCost;
        public int Tier;

        [Space]
        public bool Mergeable;
        public int QuantityNeededForMerge;
        public int ChestHardCurrencyCost;
        public int AmountOfScrapReleased;

        public int BaseUpgradeCost;
        public ItemGroupType ItemGroup;
    }
}
