/*
 * Builds the themed battle backdrop and drives its animations. Initialize falls back to Grass for
 * invalid theme IDs and instantiates the prefab matching the player's theme under the offset node.
 * It then takes that prefab's theme and water animators, spawns its clouds, and shows the opponent
 * gradient only when the two themes differ. The other public methods use those animators, so they
 * must be called after Initialize has found a matching theme. They apply their animator changes
 * through delayed coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class BattleEnvironmentController : MonoBehaviour
    {
        private GameMode _gameMode;

        private Animator _themeAnimator;
        private Animator _waterPlaneAnimator;
        private GameObject _environment;


        [Header("Reference to CloudController")]
        [SerializeField] protected CloudController _cloudController;

        [Header("Reference to Battle_Environment_Theme_Offset_Node_01 transform")]
        [SerializeField] private Transform Battle_Environment_Theme_Offset_Node_01;

        [Header("Reference to opponents gradient")]
        [SerializeField] private SpriteRenderer _opponentsGradient;

        public void Initialize(IslandTheme environmentTheme, IslandTheme opponentTheme, GameMode gameMode)
        {
            if (environmentTheme.IsValid() == false)
            {
                Debug.LogError($"Initialized battle environment with unexpected player theme ID {(int)environmentTheme}");
                environmentTheme = IslandTheme.Grass;
            }
            if (opponentTheme.IsValid() == false)
            {
                Debug.LogError($"Initialized battle environment with unexpected opponent theme ID {(int)opponentTheme}");
                opponentTheme = IslandTheme.Grass;
            }

            ThemedBattleEnvironmentData themedBattleEnvironmentData = StateManager.Instance.ConfigurationPreset.ThemedBattleEnvironmentData;
            // The first entry whose theme matches wins; if none matches, no environment is created
            // and both animators stay null.
            foreach (ThemedBattleEnvironmentData.ThemedBattleEnvironment data in themedBattleEnvironmentData.Environments)
            {
                if (data.Theme == environmentTheme)
                {
                    _environment = Instantiate(data.EnvironmentPrefab, Battle_Environment_Theme_Offset_Node_01);
                    EnvironmentPrefabAnimatorReferences environmentPrefabAnimatorReferences = _environment.GetComponent<EnvironmentPrefabAnimatorReferences>();
                    _themeAnimator = environmentPrefabAnimatorReferences.ThemeAnimator;
                    _waterPlaneAnimator = environmentPrefabAnimatorReferences.WaterPlaneAnimator;
                    _cloudController.CreateClouds(data.ThemedCloudSprites);
                    
                    if (environmentTheme != opponentTheme)
                    {
                        _opponentsGradient.gameObject.SetActive(true);
                        // Here Environments is indexed by the theme's integer value rather than
                        // searched, so the entries must be ordered by theme value.
                        _opponentsGradient.sprite = themedBattleEnvironmentData.Environments[(int)opponentTheme].ThemedGradient;
                    }
                    else
                    {
                        _opponentsGradient.gameObject.SetActive(false);
                    }
    
                    break;
                }
            }

            _gameMode = gameMode;
        }

        public void SetIslandCollision(float time)
        {
            // The Crash trigger fires 0.1 seconds before the given time.
            StartCoroutine(TriggerCollisionAnimationEffects(_themeAnimator, "Crash", time));
        }

        public void SetApproachWaves(bool island_A_Sailing, bool island_B_Sailing, float approachTime)
        {
            // Both sailing flags are set almost at once and cleared after approachTime, so
            // approachTime must exceed 0.001 for the clear to follow the set.
            StartCoroutine(BooleanAnimator(_waterPlaneAnimator, "Island_A_Sailing", island_A_Sailing, 0.001f));
            StartCoroutine(BooleanAnimator(_waterPlaneAnimator, "Island_B_Sailing", island_B_Sailing, 0.001f));
            StartCoroutine(BooleanAnimator(_waterPlaneAnimator, "Island_A_Sailing", false, approachTime));
            StartCoroutine(BooleanAnimator(_waterPlaneAnimator, "Island_B_Sailing", false, approachTime));
        }

      

        private IEnumerator BooleanAnimator(Animator animator, string boolean, bool value, float waitForTime)
        {
            // The active check runs when the coroutine starts; if the animator's object is
            // inactive at that moment, the change is dropped rather than delayed.
            if(animator.gameObject.activeSelf)
            {
                yield return new WaitForSeconds(waitForTime);
                animator.SetBool(boolean, value);
            }
        }

        private IEnumerator TriggerCollisionAnimationEffects(Animator animator, string trigger, float time)
        {
            yield return new WaitForSeconds(time - 0.1f);
            animator.SetTrigger(trigger);
        }


    }
}
