/*
 * Shows the scrap cost or refund of the pending upgrade whenever WorkshopConsume reports a
 * consumed weapon, in red when there is not enough scrap.
 */
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkshopScrap : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text = null;

        private void OnEnable()
        {
            _text.text = string.Empty;
            WorkshopConsume.Consumed += SetText;

        }

        private void OnDisable()
        {
           WorkshopConsume.Consumed -= SetText;
        }

        /// <summary>
        /// The price is the scrap cost of the upgrade weapon's next level in the selected
        /// archetype, minus the scrap value of the consumed weapon's upgrades.
        /// WorkshopUpgrade.SelectedItem must be set whenever workshopItem is non-null. A null item
        /// leaves the text empty and white.
        /// </summary>
        public void SetText(WorkshopItem workshopItem)
        {
            int price = 0;

            Color color = Color.white;

            _text.text = string.Empty;

            if (workshopItem != null)
            {
                int level = 1;

                int selectedType = (int)WorkshopArchetypes.SelectedType.Type;

                if (WorkshopUpgrade.SelectedItem.ItemData.Upgrades != null)
                {
                    level += WorkshopUpgrade.SelectedItem.ItemData.Upgrades[selectedType];
                }

                price = UpgradeFormulas.GetScrapPrice(WorkshopUpgrade.SelectedItem.ItemData.GetWeaponItemData().BaseUpgradeCost, level);

                if (workshopItem.ItemData.Upgrades != null)
                {
                    price -= UpgradeFormulas.UpgradesToScrap(workshopItem.ItemData.GetWeaponItemData().BaseUpgradeCost, workshopItem.ItemData.Upgrades);
                }

                if (!GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Scrap, price))
                {
                    color = Color.red;
                }

                if (price != 0)
                {
                    // The value passed is the negated price, so a cost shows as a deduction and a
                    // refund, such as a price of -50, shows as 50 with a '+' prefix.
                    _text.text = FloatStringCache.GetWithPrefixSuffix(-price, 0, price < 0 ? "+" : "", "", '.');
                }
                else
                {
                    _text.text = "0";
                }

            }

            _text.color = color;
        }
    }
}
