/*
 * Fills a row of Archetype labels from an upgrade array indexed by each label's ArcheType value.
 * The whole row is hidden when the array is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    public class Archetypes : MonoBehaviour
    {
        [SerializeField] private List<Archetype> _archetypes;

        public void SetValues(int[] values)
        {
            gameObject.SetActive(false);
            
            if (values != null && values.Length != 0)
            {
                foreach (var archetype in _archetypes)
                {
                    int type = (int)archetype.Type;
                    // A label whose index lies past the end of the array gets 0 and hides.
                    int value = (values.Length > type) ? values[type] : 0;
                    archetype.SetValue(value);
                }

                gameObject.SetActive(true);
            }
        }
    }
}
