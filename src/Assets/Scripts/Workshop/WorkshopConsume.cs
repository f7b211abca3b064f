/*
 * Chooses the weapon that will be consumed to upgrade WorkshopUpgrade.SelectedItem and shows it in
 * its own item slot. An archetype from WorkshopArchetypes.Selected is mapped to a weapon type, and
 * an un-upgraded weapon of that type and the same tier is looked up. If the item can take that
 * weapon, the popup's tile for it becomes the choice; ShowPopup lets the player pick one by hand
 * instead. Either path ends in OnSelected, which updates the slot, stores the static SelectedItem
 * and raises Selected and then Consumed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkshopConsume : MonoBehaviour
    {
        public static WorkshopItem SelectedItem;
        public static Action<WorkshopItem> Selected;
        public static Action<WorkshopItem> Consumed;

        [SerializeField] private WorkshopItem _item;
        [SerializeField] private Button _button;
        [SerializeField] private WorkshopItemPopup _popup;
        
        void OnEnable()
        {
            // Each enable or disable clears the slot, the button and the static choice, and adds
            // or removes the archetype listener.
            _button.interactable = false;
            
            WorkshopArchetypes.Selected += SetItem;
            
            _item.gameObject.SetActive(false);

            SelectedItem = null;
        }

        void OnDisable()
        {
            _button.interactable = false;
            
            WorkshopArchetypes.Selected -= SetItem;
            
            _item.gameObject.SetActive(false);

            SelectedItem = null;
        }

        public WeaponInventoryItem GetWeapon(TowerTopArmStatus type, int tier)
        {
            var weapons = SaveLoadManager.Instance.CurrentInventoryData.Weapons;
            foreach(var weapon in weapons)
            {
                // Only a weapon with no upgrades of its own qualifies. The first match in
                // inventory order wins, and null means there is none.
                if (weapon.WeaponType == type && weapon.Tier == tier && !weapon.AnyUpgrade())
                {
                    return weapon;
                }
            }
        
            return null;
        }
        
        public void SetItem(WorkshopArchetype archetype)
        {
            WorkshopItem item = null;

            if (archetype != null)
            {
                _button.interactable = true;
                TowerTopArmStatus type = TowerTopArmStatus.NotArmed;
                switch (archetype.Type)
                {
                    case ArcheType.Beast:
                        type = TowerTopArmStatus.Catapult;
                        break;
                    case ArcheType.Talon:
                        type = TowerTopArmStatus.Cannon;
                        break;
                    case ArcheType.Fervor:
                        type = TowerTopArmStatus.Ballista;
                        break;
                    case ArcheType.Impervius:
                        type = TowerTopArmStatus.Trebutchet;
                        break;
                }
                
                // WorkshopUpgrade.SelectedItem must be set whenever an archetype is selected,
                // because it supplies both the tier and the upgrade check.
                var weapon = GetWeapon(type, WorkshopUpgrade.SelectedItem.ItemData.Tier);
                if(WorkshopUpgrade.SelectedItem.CanUpgrade(weapon))
                {
                    // Returns the popup's existing tile for the weapon, or null when the popup has
                    // none, in which case the slot is cleared.
                    item = _popup.GetItem(weapon);
                }
            }
            
            OnSelected(item);
        }
        
        public void SetItem(WorkshopItem workshopItem)
        {
            _item.gameObject.SetActive(false);
            
            if (workshopItem != null)
            {
                // A new data object is copied into the slot, while the same one only refreshes, so
                // the counts and power stay current.
                if (workshopItem.ItemData != _item.ItemData)
                {
                    _item.SetData(workshopItem.ItemData);
                }
                else
                {
                    _item.Refresh();
                }
                _item.gameObject.SetActive(true);
            }
        }

        public void OnSelected(WorkshopItem workshopItem)
        {
            SetItem(workshopItem);
            
            SelectedItem = workshopItem;
            
            Selected?.Invoke(workshopItem);
            Consumed?.Invoke(workshopItem);
        }

        public void ShowPopup()
        {
            _popup.SetSelectedItem(SelectedItem);
            _popup.InitItems(WorkshopUpgrade.SelectedItem);
            _popup.Selected = OnSelected;
            _popup.gameObject.SetActive(true);
            _popup.SortItems();
        }
    }
}
