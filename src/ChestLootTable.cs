/*
 * A loot table that also carries a chest's localized label, cost and display color.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/ChestLootTable")]
    public class ChestLootTable : LootTable
    {
        [Space(20)]
        public LocalizationKey TreasureLabel;
        public int TreasureCosts;
        public Color TreasureColor;
    }
}
