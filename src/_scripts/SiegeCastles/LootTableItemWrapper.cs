/*
 * Serializable holder that pairs a loot table entry with a LootTableSamplingStrategy value.
 */
using Newtonsoft.Json;

namespace SiegeCastles
{
    [System.Serializable]
    public class LootTableItemWrapper
    {
        public LootTableItem Item;
        public LootTableSamplingStrategy SamplingStrategy;
    }
}
