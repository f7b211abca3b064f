/*
 * Holds an island prefab's three animators so IslandController can fetch them after instantiating
 * it.
 */
namespace SiegeCastles
{
    using UnityEngine;

    public class IslandPrefabAnimatorReferences : MonoBehaviour
    {
        public Animator IslandThemeAnimator;
        public Animator IslandBackgroundNearAnimator;
        public Animator IslandForegroundSurfaceAnimator;
    }
}
