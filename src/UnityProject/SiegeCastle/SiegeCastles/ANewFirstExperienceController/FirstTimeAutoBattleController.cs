/*
 * Runs the tutorial overlay for the first real auto battle, but only while the player's
 * ActivateFirstTutorial flag is nonzero; otherwise the object switches itself off in Awake. On
 * start it hides the options button, points the finger canvas at the transition manager's main
 * camera, marks the tutorial as in battle and registers the singleton. Each frame it waits for the
 * auto battle to reach BattleOverExit while the tutorial is in TapToReturnKingdomFromBattle. It
 * then shows a tapping finger over the return-to-kingdom button and advances the tutorial state.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class FirstTimeAutoBattleController : ImmortalSingletonBase<FirstTimeAutoBattleController>
    {
        [Tooltip("Here reference To Left Island animator")]
        [SerializeField] private Animator _firstExperienceAnimator;

        [Tooltip("Here reference To FirstExperience TutorialFinger")]
        [SerializeField] private RectTransform _tutorialFinger;
        [Tooltip("Here reference To FirstExperience TutorialFinger")]
        [SerializeField] private GameObject _tutorialFingerCanvas;

        [Tooltip("Here reference To ReturnToKingdomButton")]
        [SerializeField] public RectTransform _returnToKingdomButton;
        [SerializeField] private AutoBattleManager _autoBattleManager;
        [SerializeField] private GameObject _optionsPanelButton;

        [Tooltip("Here reference To _toNextBattleButton")]
        public RectTransform ToNextBattleButton;

        
        private void Awake()
        {
            // Deactivating before InitializeSingleton means the singleton is never registered when
            // the flag is 0.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTERealBattleEnter);
            _optionsPanelButton.SetActive(false);
            _tutorialFingerCanvas.GetComponent<Canvas>().worldCamera = GenericManager<TransitionManager>.Instance.MainCamera;
            GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.InBattle;
            
            InitializeSingleton(original: this);
        }

        
        private void Update()
        {
            // Awake already disables the object when the flag is 0, so this check covers the flag
            // being cleared after Awake ran.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                return;
            }
            
            if (_autoBattleManager.BattleState == BattleState.BattleOverExit && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToReturnKingdomFromBattle)
            {
                _tutorialFinger.localScale *= new Vector2(-1, 1);
                ActivateTutorialFinger(_returnToKingdomButton, AnimationParameters.ActivateTap.ToString());
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.ReturnToKingdomFromBattle;
            }
            
        }

        /// <summary>
        /// Anchors are copied before the world position so the finger lines up with the target's
        /// layout. The caller picks which animator bool turns on.
        /// </summary>
        private void ActivateTutorialFinger(RectTransform point, string animationParameter)
        {
            _tutorialFinger.gameObject.SetActive(true);
            _tutorialFinger.anchorMin = point.anchorMin;
            _tutorialFinger.anchorMax = point.anchorMax;
            _tutorialFinger.position = point.position;

            _firstExperienceAnimator.SetBool(animationParameter, true);
        }

        /// <summary>
        /// Clears both the tap and drag bools so neither finger animation stays active, then hides
        /// the finger.
        /// </summary>
        private void DeactivateTutorialFinger()
        {
            _firstExperienceAnimator.SetBool(AnimationParameters.ActivateTap.ToString(), false);
            _firstExperienceAnimator.SetBool(AnimationParameters.ActivateDrag.ToString(), false);
            _tutorialFinger.gameObject.SetActive(false);
        }
    }
}
