/*
 * When enabled, hides every InteriorSettingsGroup beneath it and reactivates only the one whose
 * RoomInterior matches the usage data of the room under the item ItemVessel currently holds. If
 * that room has no usage data, every group stays hidden.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class InteriorsSettingsView : MonoBehaviour
    {
        private InteriorSettingsGroup[] _interiorsSettingsGroups;
        public InteriorSettingsGroup[] InteriorsSettingsGroups {
            get {
                if (_interiorsSettingsGroups == null)
                {
                    // Passing true finds inactive groups as well. This matters because OnEnable
                    // hides the groups each time.
                    _interiorsSettingsGroups = GetComponentsInChildren<InteriorSettingsGroup>(true);
                }
                return _interiorsSettingsGroups;
            }
        }

        public void OnEnable()
        {
            RoomData roomData = ItemVessel.ItemVesselRef.Item.GridCell.GetRoomData();
            
            foreach (InteriorSettingsGroup group in InteriorsSettingsGroups)
            {
                group.gameObject.SetActive(false);
             
                if(roomData.InteriorUsageData != null)
                {
                    InteriorUsageData interiorUsageData = roomData.InteriorUsageData;
                    
                    if (group.RoomInterior == interiorUsageData.RoomInterior)
                    {
                        group.Initialize(interiorUsageData);
                    }
                }
            }
        }
    }
}
