/*
 * Fills the defense assignment window for the room of the currently selected item each time the
 * window is enabled. It looks up the weapon stats for that room's arm status and tier and hides
 * every priority row. It then re-initializes only the rows whose target has a priority entry in
 * the room and is a target that weapon can use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    /// <summary>
    /// Defense assignment window
    /// </summary>
    public class WeaponSettingsView : MonoBehaviour
    {
        WeaponSettingsGroup[] _weaponSettingsGroups;
        public WeaponSettingsGroup[] WeaponSettingsGroups
        {
            get
            {
                if(_weaponSettingsGroups == null)
                {
                    // Passing true includes inactive rows; OnEnable deactivates them, so without
                    // it they would be missing from the cached array.
                    _weaponSettingsGroups = GetComponentsInChildren<WeaponSettingsGroup>(true);
                }
                return _weaponSettingsGroups;
            }
        }

        public void OnEnable()
        {
            RoomData roomData = ItemVessel.ItemVesselRef.Item.GridCell.GetRoomData();

            WeaponItemData weaponItemData = ItemDataStore.Reference.WeaponData(roomData.ArmStatus, roomData.WeaponTier);

            foreach (WeaponSettingsGroup weaponSettingsGroup in WeaponSettingsGroups)
            {
                // Every row starts hidden and Initialize turns it back on. With no priority
                // entries the whole window stays empty. If two entries share a target, the later
                // one sets the row.
                weaponSettingsGroup.gameObject.SetActive(false);

                if(roomData.WeaponPriorityData != null)
                {
                    foreach (WeaponPriorityData weaponPriorityData in roomData.WeaponPriorityData)
                    {
                        if (weaponItemData.AvailableTarget(weaponPriorityData.WeaponTarget))
                        {
                            if (weaponSettingsGroup.WeaponTarget == weaponPriorityData.WeaponTarget)
                            {
                                weaponSettingsGroup.Initialize(weaponPriorityData);
                            }
                        }
                    }
                }
            }
        }
    }
}
