/*
 * Manages the weapon chosen for upgrading in the workshop. A pick in the picker popup goes through
 * OnSelected, which updates the preview, stores the weapon in the static SelectedItem and raises
 * the static Selected event that the results panel listens to. When WorkshopResultPopup confirms,
 * Upgrade adds a new weapon carrying the new levels and name. It then removes one copy each of the
 * old and the consumed weapons and reselects the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkshopUpgrade : MonoBehaviour
    {
        /// <summary>
        /// Shared static selection, cleared whenever this panel is enabled or disabled.
        /// </summary>
        public static WorkshopItem SelectedItem = null;
        public static Action<WorkshopItem> Selected;

        [SerializeField] private WorkshopItem _item = null;
        [SerializeField] private Button _button = null;
        [SerializeField] private WorkshopItemPopup _popup = null;

        public List<WeaponInventoryItem> Weapons
        {
            get { return GenericManager<SaveLoadManager>.Instance.CurrentInventoryData.Weapons; }
        }

        /// <summary>
        /// The button works only when the inventory holds weapons. Used counts are refreshed here
        /// so that later checks of free copies are current.
        /// </summary>
        private void OnEnable()
        {
            _button.interactable = GenericManager<SaveLoadManager>.Instance.CurrentInventoryData.Weapons.Count > 0;
            _item.gameObject.SetActive(false);

            WorkshopResultPopup.Confirmed += Upgrade;
            
            GenericManager<CastleBuildManager>.Instance.UpdateInventoryUsedCounts();

            SelectedItem = null;
        }

        private void OnDisable()
        {
            _button.interactable = false;
            _item.gameObject.SetActive(false);
            WorkshopResultPopup.Confirmed -= Upgrade;

            SelectedItem = null;
        }

        public void ShowPopup()
        {
            _popup.InitItems();
            _popup.SetSelectedItem(SelectedItem);
            _popup.Selected = OnSelected;
            _popup.gameObject.SetActive(true);

            // Sorting happens after the popup has been activated.
            _popup.SortItems();
        }

        public void SetItem(WorkshopItem workshopItem)
        {
            if (workshopItem != null)
            {
                // Rebinds the data only for a different item, and otherwise just refreshes the
                // existing preview.
                if(workshopItem.ItemData != _item.ItemData)
                {
                    _item.SetData(workshopItem.ItemData, false);
                }
                else
                {
                    _item.Refresh(false);
                }
                _item.gameObject.SetActive(true);
            }
            else
            {
                _item.gameObject.SetActive(false);
            }
        }

        public void OnSelected(WorkshopItem workshopItem)
        {
            SetItem(workshopItem);
            SelectedItem = workshopItem;

            if (Selected != null)
            {
                Selected(workshopItem);
            }
        }

        public void Upgrade(int[] upgrades, string name)
        {
            WeaponInventoryItem upgraded = SelectedItem.ItemData;
            WeaponInventoryItem itemData = GenericManager<InventoryManager>.Instance.AddWeapon(1, upgraded.Tier, upgraded.WeaponType, upgrades, name, true, true);

            _item.ItemData = itemData;

            GenericManager<InventoryManager>.Instance.RemoveWeapon(1, upgraded, true);

            int usedCount = GenericManager<InventoryManager>.Instance.GetUsedCount(upgraded.ItemType, upgraded.Identifier);

            // If at most one copy was free, the old weapon leaves the picker and the selection is
            // cleared.
            if (upgraded.Quantity - usedCount <= 1)
            {
                _popup.Remove(upgraded);
                SelectedItem = null;
            }

            upgraded = WorkshopConsume.SelectedItem.ItemData;

            usedCount = GenericManager<InventoryManager>.Instance.GetUsedCount(upgraded.ItemType, upgraded.Identifier);

            GenericManager<InventoryManager>.Instance.RemoveWeapon(1, upgraded, true);
            
            // Same rule for the consumed weapon, using the used count read before its copy was
            // removed.
            if (upgraded.Quantity - usedCount <= 1)
            {
                _popup.Remove(upgraded);
            }

            // Reselects the preview, which now holds the new weapon, so listeners refresh against
            // it.
            OnSelected(_item);
        }
    }
}
