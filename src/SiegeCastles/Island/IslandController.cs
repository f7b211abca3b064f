/*
 * Instantiates the island prefab that matches a given side and theme under the theme offset node,
 * then drives its entry, halt and crash animations. Initialize must run first: it stores the three
 * animators that the prefab's IslandPrefabAnimatorReferences exposes, and EnterToScene relies on
 * them. On entry, the root and theme animators get a trigger, an entry-type integer and a speed
 * that stretches the current clip to the requested entry time. The background and foreground
 * animators get the same trigger and integer plus a CollideInstantly flag. Halt and crash fire
 * later on those two animators through delayed coroutines.
 */
namespace SiegeCastles
{
    using System.Collections;
    using UnityEngine;
    using UnityUtilities;

    public class IslandController : MonoBehaviour
    {
        [Header("Reference to Battle_Island_Master_Grp animator")]
        [SerializeField] Animator _islandRootNodeAnimator;
        [Header("Reference to Battle_Island_Theme_Offset_Node_01 transform")]
        [SerializeField] Transform _battle_Island_Theme_Offset_Node_01;

        Animator _islandThemeAnimator;
        Animator _islandBackgroundNearAnimator;
        Animator _islandForegroundSurfaceAnimator;

        GameMode _gameMode;

        GameObject _island;

        public void Initialize(CastleDirection islandDirection, IslandTheme islandTheme, GameMode gameMode)
        {
            // Takes the first island whose side and theme both match and stops. If none match,
            // _island and the three animators stay null, but the game mode is still stored below.
            foreach (ThemedIslandData.ThemedIsland island in GenericManager<StateManager>.Instance.ConfigurationPreset.ThemedIslandData.Islands)
            {
                if (island.Side == islandDirection && island.Theme == islandTheme)
                {
                    _island = Instantiate(island.IslandPrefab, _battle_Island_Theme_Offset_Node_01);
                    // The prefab must carry IslandPrefabAnimatorReferences, or reading its
                    // animators throws.
                    IslandPrefabAnimatorReferences prefabRef = _island.GetComponent<IslandPrefabAnimatorReferences>();
                    _islandThemeAnimator = prefabRef.IslandThemeAnimator;
                    _islandBackgroundNearAnimator = prefabRef.IslandBackgroundNearAnimator;
                    _islandForegroundSurfaceAnimator = prefabRef.IslandForegroundSurfaceAnimator;
                    break;
                }
            }
            _gameMode = gameMode;
        }

        public void EnterToScene(IslandEntryType entryType, float entryTime, bool collideInstantly, float timeToCollision)
        {
            // Guards against EnterToScene running before Initialize found a matching island.
            if (_island == null) { Debug.LogError("EnterToScene(): Island is not loaded yet"); return; }

            ControlIslandMovementAnimator(_islandRootNodeAnimator, "EnterScene", "IslandEntry", (int)entryType, entryTime);
            ControlIslandMovementAnimator(_islandThemeAnimator, "EnterScene", "IslandEntry", (int)entryType, entryTime);
            // The background and foreground layers are not speed-synchronised. They get the
            // CollideInstantly flag instead and play at their authored speed.
            _islandBackgroundNearAnimator.SetTrigger("EnterScene");
            _islandBackgroundNearAnimator.SetInteger("IslandEntry", (int)entryType);
            _islandBackgroundNearAnimator.SetBool("CollideInstantly", collideInstantly);

            _islandForegroundSurfaceAnimator.SetTrigger("EnterScene");
            _islandForegroundSurfaceAnimator.SetInteger("IslandEntry", (int)entryType);
            _islandForegroundSurfaceAnimator.SetBool("CollideInstantly", collideInstantly);
        }

        public void HaltAfterTime(float timeToHalt)
        {
            StartCoroutine(TriggerCollisionAnimationEffect(_islandBackgroundNearAnimator, "Halted", timeToHalt));
            StartCoroutine(TriggerCollisionAnimationEffect(_islandForegroundSurfaceAnimator, "Halted", timeToHalt));
        }

        public void CrashAfterTime(float timeToCollision)
        {
            StartCoroutine(TriggerCollisionAnimationEffect(_islandBackgroundNearAnimator, "Crash", timeToCollision));
            StartCoroutine(TriggerCollisionAnimationEffect(_islandForegroundSurfaceAnimator, "Crash", timeToCollision));
        }

        /// <summary>
        /// Returns the speed at which the clip lasts exactly the given time. For example, a 2 s
        /// clip with time 4 gives speed 0.5, so it plays over 4 s. A time of zero gives an infinite
        /// float result.
        /// </summary>
        float AnimSpeedSynchronizedWithTime(float time, AnimationClip animClip)
        {
            return (animClip.length / time);
        }

        void ControlIslandMovementAnimator(Animator animator, string trigger, string integer, int integerValue, float time)
        {
            animator.SetTrigger(trigger);
            animator.SetInteger(integer, integerValue);
            StartCoroutine(GetCorrectAnimationClipAndSetItsSpeed(animator, time));
        }

        /// <summary>
        /// Waits until the end of the frame so that the animator has acted on the trigger set just
        /// before, and layer 0 then reports the clip of the new state.
        /// </summary>
        IEnumerator GetCorrectAnimationClipAndSetItsSpeed(Animator animator, float time)
        {
            yield return new WaitForEndOfFrame();
            // Reads the first clip on layer 0. If that layer has no clip playing, the index
            // throws.
            AnimationClip clip = animator.GetCurrentAnimatorClipInfo(0)[0].clip;
            animator.speed = AnimSpeedSynchronizedWithTime(time, clip);
        }

        IEnumerator TriggerCollisionAnimationEffect(Animator animator, string trigger, float time)
        {
            // Fires 0.1 s before the requested time, so a 2 s delay triggers at 1.9 s.
            yield return new WaitForSeconds(time - 0.1f);
            animator.SetTrigger(trigger);
        }
    }
}
