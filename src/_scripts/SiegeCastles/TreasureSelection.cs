/*
 * Shows the chest's current loot table choice with its translated label, glow colour and cost, and
 * lets Prev and Next cycle the rarity. The glow is shown while the component is enabled and hidden
 * when it is disabled, and the content refreshes on enable. Unlike the Chests panel, each rarity
 * change calls Chest.Initialize before the text is refreshed.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;
using Image = UnityEngine.UI.Image;

namespace SiegeCastles
{
    public class TreasureSelection : MonoBehaviour
    {
        [SerializeField] private Chest _chest;
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private TextMeshProUGUI _costs;
        [SerializeField] private SpriteRenderer _glow;
        [SerializeField] private Image _lockImage;

        private void OnEnable()
        {
            SetGlowActive(true);
            UpdateContent();
        }

        private void OnDisable()
        {
            SetGlowActive(false);
        }

        public void UpdateContent()
        {
            var chestData = _chest.ChestData;
            UpdateContent(chestData, chestData.GetLootTable());
        }

        public void SetGlowActive(bool value)
        {
            // Toggles the glow's parent object, so everything under that parent shows and hides
            // with it.
            _glow.transform.parent.gameObject.SetActive(value);
        }

        public void UpdateContent(ChestData chestData, ChestLootTable lootTable)
        {
            _label.text = GenericManager<TranslationService>.Instance.Get(lootTable.TreasureLabel);
            _glow.color = lootTable.TreasureColor;
            bool affordable = true;
            if (!_chest.IsPurchased)
            {
                // The check is skipped once the chest is purchased; a cost of 100 with 120 points
                // is affordable and stays uncoloured.
                affordable = lootTable.TreasureCosts <=  GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
            }
            string colorStart = affordable ? "" : "<color=red>";
            string colorEnd = affordable ? "" : "</color>";
            // The sprite tag appends an inline TextMesh Pro sprite at index 9 after the cost.
            _costs.text = $"{colorStart}{lootTable.TreasureCosts}{colorEnd} <sprite=9>";
        }

        public void Prev()
        {
            if (_chest.ChestData.Opened)
            {
                return;
            }

            // Same wrap as Next in reverse: from 0 it goes to the last table index.
            if (_chest.ChestData.Rarity - 1 >= 0)
            {
                _chest.ChestData.Rarity--;
            }
            else
            {
                _chest.ChestData.Rarity = GenericManager<StateManager>.Instance.ConfigurationPreset.ChestLootTables.Length - 1;
            }

            // Re-initialises the chest for the new rarity before the label and cost are refreshed.
            _chest.Initialize();
            UpdateContent();
        }

        public void Next()
        {
            if (_chest.ChestData.Opened)
            {
                return;
            }

            if (_chest.ChestData.Rarity + 1 < GenericManager<StateManager>.Instance.ConfigurationPreset.ChestLootTables.Length)
            {
                _chest.ChestData.Rarity++;
            }
            else
            {
                _chest.ChestData.Rarity = 0;
            }

            _chest.Initialize();
            UpdateContent();
        }
    }
}
