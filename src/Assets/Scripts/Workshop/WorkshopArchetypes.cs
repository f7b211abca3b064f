/*
 * Manages the group of archetype toggles and publishes the chosen one through the static
 * SelectedType and Selected. While enabled, it listens to WorkshopUpgrade.Selected, which unlocks
 * the toggles and picks the first one by default. It also listens to WorkshopConsume.Selected,
 * which turns on the toggle matching the consumed weapon without raising a new selection. Every
 * toggle's Changed leads to OnSelected, and enabling or disabling resets the selection and
 * switches all toggles off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class WorkshopArchetypes : MonoBehaviour
    {
        public static WorkshopArchetype SelectedType;
        public static Action<WorkshopArchetype> Selected;
        
        [SerializeField] private ToggleGroup _group;

        public List<WorkshopArchetype> Archetypes 
        {
            get
            {
                if(_archetypes == null)
                {
                    // Collected once from the group's children and cached, so toggles added later
                    // are not seen.
                    _archetypes = new List<WorkshopArchetype>(_group.GetComponentsInChildren<WorkshopArchetype>());
                }
                
                return _archetypes;
            }
        } private List<WorkshopArchetype> _archetypes;
        
        void Awake()
        {
            foreach (var weaponType in this.Archetypes)
            {
                // Toggles start locked until an item to upgrade arrives through SetToggles.
                weaponType.Toggle.interactable = false;
                weaponType.Changed = OnSelected;
            }
        }

        void OnEnable()
        {
            WorkshopUpgrade.Selected += SetToggles;
            WorkshopConsume.Selected += SetToggle;
        
            SelectedType = null;
            SwitchTogglesOff();
        }

        void OnDisable()
        {
            WorkshopUpgrade.Selected -= SetToggles;
            WorkshopConsume.Selected -= SetToggle;
            
            SelectedType = null;
            SwitchTogglesOff();
        }

        public void SwitchTogglesOff()
        {
            // Switch-off must be allowed first, or else the ToggleGroup keeps one toggle on.
            _group.allowSwitchOff = true;
            
            foreach (var archetype in this.Archetypes)
            {
                archetype.Toggle.interactable = false;
                archetype.Toggle.isOn = false;
            }
        }

        public WorkshopArchetype GetArchetype(ArcheType archeType)
        {
            return Archetypes.Find(o => o.Type == archeType);
        }

        public void SetToggles(WorkshopItem workshopItem)
        {
            bool value = true;
            
            // With no item, the toggles are cleared and locked. With an item and nothing chosen
            // yet, the first toggle is turned on as a default.
            if (workshopItem == null)
            {
                SelectedType = null;
                SwitchTogglesOff();
                value = false;
            }
            else if (SelectedType == null)
            {
                Archetypes[0].Toggle.isOn = true;
            }
            
            foreach (var archetype in this.Archetypes)
            {
                archetype.Toggle.interactable = value;
            }
            
            // Publishes the current choice, or null after clearing, so WorkshopConsume updates its
            // slot.
            OnSelected(SelectedType);
        }

        public void SetToggle(WorkshopItem workshopItem)
        {
            if (workshopItem != null)
            {
                WorkshopArchetype archetype = null;
                switch (workshopItem.ItemData.WeaponType)
                {
                    case TowerTopArmStatus.Catapult: archetype = GetArchetype(ArcheType.Beast); break;
                    case TowerTopArmStatus.Cannon: archetype = GetArchetype(ArcheType.Talon); break;
                    case TowerTopArmStatus.Ballista: archetype = GetArchetype(ArcheType.Fervor); break;
                    case TowerTopArmStatus.Trebutchet: archetype = GetArchetype(ArcheType.Impervius); break;
                }

                if (archetype != null)
                {
                    // The Toggle is disabled while isOn is set, so WorkshopArchetype.OnChanged
                    // skips Changed. Otherwise this would publish Selected back to
                    // WorkshopConsume, whose own Selected event called this method.
                    archetype.Toggle.enabled = false;
                    archetype.Toggle.isOn = true;
                    archetype.Toggle.enabled = true;

                    SelectedType = archetype;
                }
            }
        }

        public void OnSelected(WorkshopArchetype archetype)
        {
            SelectedType = archetype;
            
            // After the first selection, the group stops allowing switch-off, so the player cannot
            // turn the chosen toggle off.
            if (_group.allowSwitchOff)
            {
                _group.allowSwitchOff = false;
            }
            
            Selected?.Invoke(archetype);
        }
    }
}
