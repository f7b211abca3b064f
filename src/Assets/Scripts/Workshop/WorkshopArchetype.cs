/*
 * One archetype toggle that reports itself through Changed when it is switched on.
 * WorkshopArchetypes assigns Changed and reads Type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    [RequireComponent(typeof(Toggle))] 
    public class WorkshopArchetype : MonoBehaviour
    {
        public ArcheType Type;
        public Action<WorkshopArchetype> Changed;
        
        public Toggle Toggle
        {
            get
            {
                if (_toggle == null)
                {
                    _toggle = GetComponent<Toggle>();
                }

                return _toggle;
            }
        } private Toggle _toggle;

        public void OnChanged(bool value)
        {
            // A disabled Toggle component suppresses the report, which
            // WorkshopArchetypes.SetToggle uses to turn a toggle on silently.
            if (_toggle.enabled)
            {
                if (value)
                {
                    Changed(this);
                }
            }
        }
    }
}
