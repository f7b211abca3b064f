using UnityEngine;

namespace SiegeCastles.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The first-time experience's part of the "AutoBattle" scene: FirstTimeAutoBattleController (it switches itself off
        /// for a player past the first-time experience) with its tutorial finger canvas, pointing at the end canvas's
        /// BackToKingdom and hiding its NextBattle.
        /// </summary>
        private static void BuildFirstTimeAutoBattle(AutoBattleManager manager, BattleSceneParts parts)
        {
            GameObject controllerObject = GameHost.Make("FirstTimeAutoBattleController");
            FirstTimeAutoBattleController controller = controllerObject.AddComponent<FirstTimeAutoBattleController>();
            Canvas fingerCanvas = UiRoot("FirstTimeFingerCanvas");
            RectTransform finger = (RectTransform)GameHost.Make("TutorialFinger", fingerCanvas.transform, ui: true).transform;
            finger.gameObject.SetActive(false);
            Animator fingerAnimator = fingerCanvas.gameObject.AddComponent<Animator>();
            fingerAnimator.AddState("Idle", 1f, "TutorialIdle");
            fingerAnimator.AddState("Tap", 1f, "Tap");
            fingerAnimator.AddTransition(AnimationParameters.ActivateTap.ToString(), "Tap", true);
            GameHost.Set(controller, "_firstExperienceAnimator", fingerAnimator);
            GameHost.Set(controller, "_tutorialFinger", finger);
            GameHost.Set(controller, "_tutorialFingerCanvas", fingerCanvas.gameObject);
            GameHost.Set(controller, "_autoBattleManager", manager);
            controller._returnToKingdomButton = (RectTransform)parts.EndCanvas.transform.Find("BackToKingdom");
            controller.ToNextBattleButton = (RectTransform)parts.EndCanvas.transform.Find("NextBattle");
            GameHost.Fill(controller);
        }
    }
}
