/*
 * Bundles references to the game's other configuration assets (castle physics, starting values,
 * item, kingdom and quest stores, constants, bot profiles, themed data, server and PlayFab
 * settings, AI settings and chest loot tables) in one Unity asset, so code can reach them all
 * through one object. Constants.Reference reads it through the StateManager singleton.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ConfigurationPreset : ScriptableObject
    {
        public CastleFileSavingSlots CastleFileSavingSlots;

        public CastlePhysics CastlePhysics;

        public StartingValues StartingValues;

        public ItemDataStore ItemDataStore;

        public KingdomDataStore KingdomDataStore;

        public Constants Constants;

        public BotProfileAssets BotProfileAssets;

        public ThemedIslandData ThemedIslandData;

        public ThemedBattleEnvironmentData ThemedBattleEnvironmentData;

        public global::ServerConfiguration ServerConfiguration;

        [SerializeField]
        public ChestLootTable[] ChestLootTables;

        [SerializeField]
        public ChestLootTable TutorialChestLootTable;

        public PlayFabConfiguration PlayFabConfiguration;

        public CommonAIConfiguration CommonAIConfiguration;

        public QuestDataStore QuestDataStore;

        public ChestLootTable GetChestLootTable(int index)
        {
            // The index is clamped into the array range: with five tables, -3 gives entry 0 and 99
            // gives entry 4. The array must hold at least one table for any index to resolve.
            return ChestLootTables[Mathf.Clamp(index, 0, ChestLootTables.Length - 1)];
        }

        public void Initialize()
        {
            // Only the quest store is initialized; the other referenced assets get no setup from
            // this call.
            QuestDataStore.Initialize();
        }
    }
}
