/*
 * Shows and edits the usage priority of one room interior with four toggles and a localized label.
 * Initialize maps the stored usage value (10, 25, 100 or 200) to a toggle index and a label.
 * OnChanged maps the other way when a toggle turns on, writing into the same InteriorUsageData
 * object that Initialize received. Initialize must therefore run before any OnChanged call. A
 * stored value outside the four is reset to 10.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class InteriorSettingsGroup : MonoBehaviour
    {
        [SerializeField]
        private RoomInterior _RoomInterior;
        [SerializeField]
        private TextMeshProUGUI _priorityText;

        private Toggle[] _toggles;
        private InteriorUsageData _interiorUsageData;
        public RoomInterior RoomInterior => _RoomInterior;
        /// <summary>
        /// Filled from the children on first access, then cached. Only active child toggles are
        /// found. Their hierarchy order sets the index used by SetToggle and OnChanged: 0 is lowest
        /// and 3 is highest, as the switches below map them.
        /// </summary>
        public Toggle[] Toggles { 
            get { 
                if (_toggles == null) 
                { 
                    _toggles = GetComponentsInChildren<Toggle>(); 
                } 
                return _toggles; 
            } 
        }

        public void Initialize(InteriorUsageData interiorUsageData)
        {
            // The group is turned on here because InteriorsSettingsView hides every group before
            // picking the matching one.
            gameObject.SetActive(true);
            _interiorUsageData = interiorUsageData;

            switch (interiorUsageData.InteriorUsage)
            {
                case 10:
                    SetToggle(0);
                    GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsLowest);
                    break;
                case 25:
                    SetToggle(1);
                    GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsLow);
                        break;
                case 100:
                    SetToggle(2);
                    GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsHigh);
                        break;
                case 200:
                    SetToggle(3);
                    GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsHighest);
                        break;
                // Any other value, for example 50, is shown as the lowest setting and written back
                // as 10, so the data matches the visible toggle.
                default:
                    SetToggle(0);
                    _interiorUsageData.InteriorUsage = 10;
                    GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsLowest);
                        break;
            }
        }

        /// <summary>
        /// The index must lie within Toggles (0 to 3 here), or the array access throws.
        /// </summary>
        public void SetToggle(int index)
        {
            Toggles[index].isOn = true;
        }

        public void OnChanged(int index)
        {
            // Calls for a toggle turning off are ignored, so only the newly chosen index writes a
            // usage value and label.
            if (Toggles[index].isOn)
            {
                switch (index)
                {
                    case 0:
                        _interiorUsageData.InteriorUsage = 10;
                        GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsLowest);
                        break;
                    case 1:
                        _interiorUsageData.InteriorUsage = 25;
                        GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsLow);
                        break;
                    case 2:
                        _interiorUsageData.InteriorUsage = 100;
                        GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsHigh);
                        break;
                    case 3:
                        _interiorUsageData.InteriorUsage = 200;
                        GenericManager<TranslationService>.Instance.Set(_priorityText, LocalizationKey.TroopSettingsHighest);
                        break;
                }
            }
        }
    }
}
