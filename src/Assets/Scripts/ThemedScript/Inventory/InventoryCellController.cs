/*
 * Represents one inventory slot. It shows the item sprite, the remaining quantity, the power cost
 * and weapon upgrades, and dims itself when CastleBuildManager reports too little power score.
 * PointerDown makes this cell the selected item in InventoryController. When copies remain, it
 * also hands the item to ItemVessel for placing, then refreshes every cell. UsedCount comes from
 * InventoryManager through UpdateUsedCount, so call that before UpdateVisualAppearance to show the
 * right count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    public class InventoryCellController : MonoBehaviour
    {
        private Color _availableColor = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Half alpha, used on the sprite when the item's power cost can't be covered.
        /// </summary>
        private Color _unavailableColor = new Color(1f, 1f, 1f, 0.5f);

        [SerializeField]
        private Image _image;
        [SerializeField]
        private TextMeshProUGUI _itemPowerCost;
        [SerializeField]
        private Image _selection;
        [SerializeField]
        private TMPro.TextMeshProUGUI _quantity;
        [SerializeField]
        private TMPro.TextMeshProUGUI _powerCost;
        [SerializeField]
        private Archetypes _archetypes;

        /// <summary>
        /// Must be assigned before Start runs, because Start reads it for the sprite and
        /// appearance.
        /// </summary>
        public InventoryItem ItemData;
        [HideInInspector]
        public int PowerScoreCost = 0;
        [HideInInspector]
        public bool IsPointerDown = false;

        /// <summary>
        /// Stays 0 until UpdateUsedCount is called. Both the quantity label and ThereIsEnoughItems
        /// depend on it.
        /// </summary>
        public int UsedCount { get; private set; } = 0;

        void Start()
        {
            SetSelected(false);
            _powerCost.enabled = false;

            var tier = ItemData.GetItemData().Tier;

            _image.sprite = ItemDataStore.Reference.GetItemSprite(ItemData);

            _archetypes.gameObject.SetActive(false);
            UpdateVisualAppearance();
        }

        public void SetSelected(bool value)
        {
            _selection.enabled = value;
        }

        public void UpdateUsedCount()
        {
            UsedCount = GenericManager<InventoryManager>.Instance.GetUsedCount(ItemData.ItemType, ItemData.Identifier);
        }

        public bool IsSufficientPowerScore()
        {
            // With no CastleBuildManager present, the item counts as unaffordable, so the cell is
            // drawn dimmed.
            if (GenericManager<CastleBuildManager>.Instance == null)
            {
                return false;
            }
            return GenericManager<CastleBuildManager>.Instance.SufficientPowerScore(GetPowerScoreCost());
        }

        public bool ThereIsEnoughItems()
        {
            // For example, Quantity 3 and UsedCount 3 gives false, so PointerDown selects the cell
            // but starts no drag.
            return UsedCount < ItemData.Quantity;
        }

        public void PointerDown()
        {
            IsPointerDown = true;

            // In merge state the press is only recorded. Selection, description and dragging are
            // all skipped.
            if (GenericManager<StateManager>.Instance.MergeState)
            {
                return;
            }

            InventoryController.InvController.UnSelectAllItems();
            InventoryController.InvController.SetDemolishMode(false);
            SetSelected(true);

            InventoryController.InvController.SetCurrentlySelectedItem(this);
            InventoryController.InvController.UpdateDescription();
            InventoryController.InvController.UpdateMergeButton();

            // The cell is selected and described even with no copies left. Only handing the item
            // to ItemVessel and updating the grid need remaining copies.
            if (ThereIsEnoughItems())
            {
                ItemVessel.ItemVesselRef.CurrentlyDraggedItemController = this;
                ItemVessel.ItemVesselRef.Item = ItemData;

                GenericManager<CastleBuildManager>.Instance.Castle.UpdateGridStatus();

                GenericManager<CastleBuildManager>.Instance.RefreshMergeIcons();
            }

            InventoryController.InvController.UpdateVisualAppearanceInAllCells();
        }
        public void PointerUp()
        {
            IsPointerDown = false;
        }

        public void UpdateVisualAppearance()
        {
            _image.color = IsSufficientPowerScore() ? _availableColor : _unavailableColor;
            // Shows the remaining count with the "x" marker, for example Quantity 5 minus
            // UsedCount 2 gives 3.
            _quantity.text = FloatStringCache.GetWithPrefixSuffix(ItemData.Quantity - UsedCount, 0, "x");

            PowerScoreCost = ItemDataStore.Reference.GetPowerScoreCost(ItemData);
            SetPowerCost(PowerScoreCost);
            UpdateUpgrades();
        }

        public void SetPowerCost(int powerCost)
        {
            // A cost of zero or less hides the label entirely.
            if (powerCost > 0)
            {
                _powerCost.text = FloatStringCache.Get(powerCost);
                _powerCost.enabled = true;
            }
            else
            {
                _powerCost.enabled = false;
            }
        }

        public void UpdateUpgrades()
        {
            // Only weapon items carry upgrades. For other types the archetype display stays as
            // Start left it, hidden.
            if (ItemData.ItemType == InventoryItemType.WeaponItem)
            {
                WeaponInventoryItem wItem = (WeaponInventoryItem)ItemData;
                _archetypes.SetValues(wItem.Upgrades);
            }
        }

        /// <summary>
        /// Weapons compute their cost from their item data and current upgrades. Other items return
        /// the PowerScoreCost stored by UpdateVisualAppearance.
        /// </summary>
        public int GetPowerScoreCost()
        {
            if (ItemData.ItemType == InventoryItemType.WeaponItem)
            {
                var itemData = (WeaponItemData)ItemData.GetItemData();
                WeaponInventoryItem weaponItemData = (WeaponInventoryItem)ItemData;

                return itemData.GetPowerScore(weaponItemData.Upgrades);
            }
            else
            {
                return PowerScoreCost;
            }
        }
    }
}
