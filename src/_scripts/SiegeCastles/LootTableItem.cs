/*
 * Serializable loot table entry that holds a reward item and an integer Weight.
 */
using Newtonsoft.Json;

namespace SiegeCastles
{
    [System.Serializable]
    public class LootTableItem
    {
        public int Weight;
        public RewardItemBase RewardItem;
    }
}
