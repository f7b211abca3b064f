/*
 * Holds the maximum drag distance, which the tooltip says game logic sets.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class InputValues : ScriptableObject
    {
        [Tooltip("will be determined by gamelogic, don't touch.")]
        public float MaxDragDistance;
    }
}
