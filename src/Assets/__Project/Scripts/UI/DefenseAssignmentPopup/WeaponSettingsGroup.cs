/*
 * Shows and edits one weapon target's priority as a row of four toggles plus a localized label.
 * Initialize turns the row on, checks the toggle that matches the stored priority and sets the
 * label. OnChanged works the other way: it writes the priority the user picked back onto the same
 * priority data object and updates the label. Toggle index and priority are tied by a fixed order
 * (0 Ignore, 1 Low, 2 Normal, 3 High), so the child toggles must sit in that order in the
 * hierarchy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class WeaponSettingsGroup : MonoBehaviour
    {
        /// <summary>
        /// Which target this row stands for; WeaponSettingsView matches it against a room's
        /// priority entries to decide which rows to show.
        /// </summary>
        [SerializeField]
        WeaponTarget _weaponTarget;
        public WeaponTarget WeaponTarget { get { return _weaponTarget; } }

        [SerializeField]
        TextMeshProUGUI _priorityText;

        /// <summary>
        /// Filled on first access in hierarchy order and never refreshed afterwards. The default
        /// lookup returns only active toggles, so the first access must not happen while the row is
        /// inactive.
        /// </summary>
        Toggle[] _toggles;
        public Toggle[] Toggles
        {
            get
            {
                if(_toggles == null)
                {
                    _toggles = GetComponentsInChildren<Toggle>();
                }
                return _toggles;
            }
        }

        WeaponPriorityData _weaponPriorityData;

        public void Initialize(WeaponPriorityData weaponPriorityData)
        {
            // The row is activated first because SetToggle reads Toggles, and its first lookup
            // skips inactive components.
            gameObject.SetActive(true);

            _weaponPriorityData = weaponPriorityData;

            switch (weaponPriorityData.WeaponTargetPriority)
            { 
                case WeaponTargetPriority.Ignore:
                    {
                        SetToggle(0);
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityIgnore);
                        break;

                    }
                case WeaponTargetPriority.Low:
                    {
                        SetToggle(1);
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityLow);
                        break;

                    }
                case WeaponTargetPriority.Normal:
                    {
                        SetToggle(2);
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityNormal);
                        break;

                    }
                case WeaponTargetPriority.High:
                    {
                        SetToggle(3);
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityHigh);
                        break;

                    }
                // A priority outside the four known values leaves the toggles and the label as
                // they were.
                default:
                    break;
            }
        }

        /// <summary>
        /// The index must be 0 to 3 and within Toggles, or the array access throws.
        /// </summary>
        public void SetToggle(int index)
        {
            Toggles[index].isOn = true;
        }

        public void OnChanged(int index)
        {
            // Only the toggle being switched on does anything; calls for a toggle switching off
            // are ignored. Switching from Low to High therefore writes High once. Initialize must
            // have stored the priority data before this runs.
            if(Toggles[index].isOn == true)
            {
                switch (index)
                {
                    case 0:
                        _weaponPriorityData.WeaponTargetPriority = WeaponTargetPriority.Ignore;
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityIgnore);
                        break;
                    case 1:
                        _weaponPriorityData.WeaponTargetPriority = WeaponTargetPriority.Low;
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityLow);
                        break;
                    case 2:
                        _weaponPriorityData.WeaponTargetPriority = WeaponTargetPriority.Normal;
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityNormal);
                        break;
                    case 3:
                        _weaponPriorityData.WeaponTargetPriority = WeaponTargetPriority.High;
                        TranslationService.Instance.Set(_priorityText, LocalizationKey.CastleOrdersPriorityHigh);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
