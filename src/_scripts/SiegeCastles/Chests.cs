/*
 * Fills a chest chooser panel with the loot table's translated label and its cost. The cost turns
 * red when the chest is not purchased and the player's chest points fall short. Prev and Next
 * cycle the chest's Rarity through the configured loot tables, wrapping at both ends, and refresh
 * the text; both do nothing once the chest is open. The sound helpers fetch a pooled audio object
 * by type.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class Chests : MonoBehaviour
    {
        [SerializeField] private Chest _chest;
        [SerializeField] private TextMeshProUGUI _class;
        [SerializeField] private TextMeshProUGUI _costs;

        private ChestData _chestData;

        public void UpdateContent(ChestData chestData, ChestLootTable lootTable)
        {
            _chestData = chestData;
            _class.text = GenericManager<TranslationService>.Instance.Get(lootTable.TreasureLabel);
            bool affordable = true;
            if (!_chest.IsPurchased)
            {
                // Example: a cost of 100 with 80 points gives false and red text; a purchased
                // chest always counts as affordable.
                affordable = lootTable.TreasureCosts <=  GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
            }
            // Rich-text colour tags wrap the number only when it is unaffordable.
            string colorStart = affordable ? "" : "<color=red>";
            string colorEnd = affordable ? "" : "</color>";
            _costs.text = $"{colorStart}{lootTable.TreasureCosts}{colorEnd}";
            SetActive(_chestData.Rarity);
        }

        public void UpdateContent()
        {
            var chestData = _chest.ChestData;
            UpdateContent(chestData, chestData.GetLootTable());
        }

        public void SetActive(int index)
        {
        }

        public void Prev()
        {
            if (_chest.ChestData.Opened)
            {
                return;
            }

            if (_chest.ChestData.Rarity > 0)
            {
                _chest.ChestData.Rarity--;
            }
            else
            {
                // Wraps from the first rarity to the last; with four tables, 0 becomes 3.
                _chest.ChestData.Rarity = GenericManager<StateManager>.Instance.ConfigurationPreset.ChestLootTables.Length - 1;
            }

            UpdateContent();
        }

        public void Next()
        {
            if (_chest.ChestData.Opened)
            {
                return;
            }

            if (_chest.ChestData.Rarity < GenericManager<StateManager>.Instance.ConfigurationPreset.ChestLootTables.Length - 1)
            {
                _chest.ChestData.Rarity++;
            }
            else
            {
                // Wraps from the last rarity back to 0.
                _chest.ChestData.Rarity = 0;
            }

            UpdateContent();
        }

        public void OpenChest()
        {
            PlaySound(AudioType.ChestSystemUnlockActivated);
        }

        public void CloseChest()
        {
        }

        public void AcceptChest()
        {
            PlaySound(AudioType.ChestSystemRewardLegendary);
        }

        public void PlaySound(AudioType audioType)
        {
            var audioSource = GenericManager<AudioManager>.Instance.GetAudioPoolObject(audioType);
            // The null-conditional means nothing happens when no pooled object exists for this
            // type.
            audioSource?.component.UnloadClips();
        }

        public void SetTutorialChestLootTable(int index)
        {
            _chest.ChestData.Rarity = 0;
            _chest.ChestData.Index = index;
            _chest.ChestData.IsTutorial = true;
            // With LootTable cleared, GetLootTable returns the tutorial table while the first
            // tutorial is active, or otherwise the configured table for rarity 0.
            _chest.ChestData.LootTable = null;
        }
    }
}
