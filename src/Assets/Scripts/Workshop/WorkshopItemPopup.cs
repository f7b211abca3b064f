/*
 * A popup listing every inventory weapon as a tile, filed into one WorkshopItemGroup per weapon
 * type. InitItems inserts or refreshes a tile for each weapon and locks the ones that may not be
 * picked. With an item, those are the weapons it cannot consume; without one, those with no free
 * copy or no upgrade left. Clicking an unlocked tile runs OnSelected, which highlights the tile,
 * hands it to Selected and closes the popup. WorkshopConsume sets Selected and calls
 * SetSelectedItem, InitItems and SortItems in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class WorkshopItemPopup : MonoBehaviour
    {
        public Action<WorkshopItem> Selected;
        [SerializeField] private ContentSizeFitter _content;

        public Dictionary<TowerTopArmStatus, WorkshopItemGroup> Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new Dictionary<TowerTopArmStatus, WorkshopItemGroup>();
                
                    // Includes inactive groups, and two groups with the same Type make
                    // Dictionary.Add throw.
                    WorkshopItemGroup[] groups = _content.GetComponentsInChildren<WorkshopItemGroup>(true);
                    foreach (var g in groups)
                    {
                        _groups.Add(g.Type, g);
                    }
                }

                return _groups;
            }
        }
        private Dictionary<TowerTopArmStatus, WorkshopItemGroup> _groups;

        WorkshopItem _selectedItem;
        
        public void SetSelectedItem(WorkshopItem workshopItem)
        {
            if (_selectedItem != null)
            {
                _selectedItem.Selected(false);
            }
            
            if (workshopItem != null)
            {
                // Indexing throws KeyNotFoundException for a weapon type that has no group.
                var group = this.Groups[workshopItem.ItemData.WeaponType];
                if (group != null)
                {
                    // The popup's own tile is looked up by Identifier, so any tile showing the
                    // same weapon works as the argument.
                    _selectedItem = group.GetItem(workshopItem.ItemData);
                    if(_selectedItem != null)
                    {
                        _selectedItem.Selected(true);
                    }
                }
            }
        }
        
        public List<WeaponInventoryItem> Weapons
        {
            get
            {
                return SaveLoadManager.Instance.CurrentInventoryData.Weapons;
            }
        }

        public void InitItems(WorkshopItem item)
        {
            foreach (var weapon in Weapons)
            {
                bool value = true;
                
                // Weapons this item can consume stay unlocked, and all others are locked.
                if (item.CanUpgrade(weapon))
                {
                    value = false;
                }
                
                InitItem(weapon, value);
            }

            foreach(var group in Groups.Values)
            {
                group.SetActive();
            }
        }
        
        public void InitItems()
        {
            foreach (var weapon in Weapons)
            {
                bool value = true;
                
                if (CanUpgrade(weapon))
                {
                    value = false;
                }
                
                InitItem(weapon, value);
            }

            foreach(var group in Groups.Values)
            {
                group.SetActive();
            }
        }

        /// <summary>
        /// A weapon is unlocked when at least one copy is free and the weapon can still be
        /// upgraded.
        /// </summary>
        public bool CanUpgrade(WeaponInventoryItem weapon)
        {
            int usedCount = InventoryManager.Instance.GetUsedCount(weapon.ItemType, weapon.Identifier);
            return weapon.Quantity - usedCount >= 1 && weapon.CanUpgrade();
        }
        
        public void InitItem(WeaponInventoryItem weapon, bool isLocked = false)
        {
            var group = Groups[weapon.WeaponType];
            if (!group.Exists(weapon))
            {
                // Clicked is hooked only when the tile is first created, so repeated InitItems
                // calls do not add the handler twice.
                WorkshopItem item = group.Insert(weapon, isLocked);
                item.Clicked += OnSelected;
                // Rebuilding after each insert keeps the group's size in step with its children.
                group.Rebuild();
            }
            else
            {
                group.Refresh(weapon, isLocked);
            }
        }

        public void SortItems()
        {
            foreach(var group in Groups.Values)
            {
                group.Sorting();
            }
        }
        
        public WorkshopItem GetItem(WeaponInventoryItem inventoryItem)
        {
            if (inventoryItem != null)
            {
                var group = Groups[inventoryItem.WeaponType];
                if (group != null)
                {
                    return group.GetItem(inventoryItem);
                }
            }

            return null;
        }
        
        public bool Remove(WeaponInventoryItem inventoryItem)
        {
            var group = Groups[inventoryItem.WeaponType];
            if (group.Exists(inventoryItem))
            {
                group.Remove(inventoryItem);
                return true;
            }
            
            return false;
        }
        
        public void OnSelected(WorkshopItem workshopItem)
        {
            SetSelectedItem(workshopItem);
            // Passes on the popup's own tile found by SetSelectedItem, which is null if no tile
            // matched, and then hides the popup.
            Selected?.Invoke(_selectedItem);
            gameObject.SetActive(false);
        }
    }
}
