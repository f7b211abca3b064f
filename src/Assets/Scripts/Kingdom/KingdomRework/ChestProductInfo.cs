/*
 * Serializable record pairing a chest product with its cost, loot table and label key.
 */
namespace SiegeCastles
{
    [System.Serializable]
    public class ChestProductInfo
    {
        public ChestProduct Product;
        public int Cost;
        public ChestLootTable LootTable;
        public LocalizationKey Label;
    }
}
