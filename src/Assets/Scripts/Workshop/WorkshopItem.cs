/*
 * A tile for one weapon inventory entry, showing its sprite, power score, free count and archetype
 * levels. Refresh rereads all of these from ItemDataStore and InventoryManager, and a locked tile
 * ignores clicks. CanUpgrade decides whether another weapon may be consumed to upgrade this tile's
 * weapon.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkshopItem : MonoBehaviour
    {
        public System.Action<WorkshopItem> Clicked;
        public WeaponInventoryItem ItemData { get; set; }

        public GameObject Frame;

        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _power;
        [SerializeField] private TextMeshProUGUI _count;
        [SerializeField] private Archetypes _arches;

        /// <summary>
        /// Set by Refresh, and it blocks OnClick so that locked tiles cannot be picked.
        /// </summary>
        private bool _isLocked;

        public void SetData(WeaponInventoryItem itemData, bool isLocked = false)
        {
            ItemData = itemData;
            Refresh(isLocked);
        }

        public void SetArch(int[] upgrades)
        {
            _arches.SetValues(upgrades);
        }

        public void SetCount(int count)
        {
            _count.text = FloatStringCache.GetWithPrefixSuffix(count, 0, "x", "");
        }
        
        public void SetPower(int power)
        {
            // Zero or negative power hides the label instead of showing a number.
            if (power > 0)
            {
                _power.text = FloatStringCache.Get(power);
                _power.enabled = true;
            }
            else
            {
                _power.enabled = false;
            }
        }
        
        public void Refresh( bool isLocked = false)
        { 
            SetPower(ItemDataStore.Reference.GetPowerScoreCost(ItemData));
            int usedCount = InventoryManager.Instance.GetUsedCount(ItemData.ItemType, ItemData.Identifier);
            // Shows only the copies not already in use: Quantity 3 with 1 used shows 2.
            SetCount(ItemData.Quantity - usedCount);
            _image.sprite = ItemDataStore.Reference.GetItemSprite(ItemData,isLocked);
            _arches.SetValues(ItemData.Upgrades);
            _isLocked = isLocked;
        }

        public void OnClick() 
        {
            if (!_isLocked)
            {
                Clicked?.Invoke(this);
            }
        }

        internal bool CanUpgrade(WeaponInventoryItem weapon)
        {
            if (weapon != null)
            {
                if (weapon.Tier == ItemData.Tier)
                {
                    int usedCount = InventoryManager.Instance.GetUsedCount(weapon.ItemType, weapon.Identifier);
                    int count = weapon.Quantity - usedCount;
                    // Consuming the same entry needs a spare copy besides this one. One free copy
                    // with the same identifier fails, while one free copy of a different weapon
                    // passes.
                    if (count > 1 || (count > 0 && !ItemData.Identifier.Equals(weapon.Identifier)))
                    {
                        // The weapon type picks which archetype to check on this item, and any
                        // other type returns false.
                        switch(weapon.WeaponType)
                        {
                            case TowerTopArmStatus.Catapult: return ItemData.CanUpgrade(ArcheType.Beast);
                            case TowerTopArmStatus.Cannon: return ItemData.CanUpgrade(ArcheType.Talon);
                            case TowerTopArmStatus.Ballista: return ItemData.CanUpgrade(ArcheType.Fervor);
                            case TowerTopArmStatus.Trebutchet: return ItemData.CanUpgrade(ArcheType.Impervius);
                        }
                    }
                }
            }
            
            return false;
        }

        public void Selected(bool value)
        {
            // Shows the selection frame, which the popup uses to highlight the chosen tile.
            Frame.SetActive(value);
        }
    }
}
