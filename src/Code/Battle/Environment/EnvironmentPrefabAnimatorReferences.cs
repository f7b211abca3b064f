/*
 * Holds inspector-assigned references to an environment prefab's theme animator and water plane
 * animator, for other code to reach.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class EnvironmentPrefabAnimatorReferences : MonoBehaviour
    {
        public Animator ThemeAnimator;
        public Animator WaterPlaneAnimator;
    }
}
