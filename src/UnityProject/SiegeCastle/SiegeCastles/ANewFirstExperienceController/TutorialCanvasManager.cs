/*
 * Keeps a singleton holding the tutorial canvas and its animator. While enabled, each left mouse
 * press fires the CancelTutorial trigger unless the animator's base layer is in a state tagged
 * TutorialIdle.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class TutorialCanvasManager : ImmortalSingletonBase<TutorialCanvasManager>
    {
        public GameObject TutorialCanvas;
        [SerializeField] private Animator _tutorialAnim;

        private void Awake()
        {
            InitializeSingleton(original: this);
        }

        protected void OnEnable()
        {
            InputManager.OnLeftMousePressed += HandleLeftMouseButtonDown;
        }
        
        protected void OnDisable()
        {
            InputManager.OnLeftMousePressed -= HandleLeftMouseButtonDown;
        }
        
        protected void HandleLeftMouseButtonDown()
        {
            // Layer 0 is the animator's base layer. Taps while idle are ignored, so the trigger
            // does not build up.
            if (!_tutorialAnim.GetCurrentAnimatorStateInfo(0).IsTag("TutorialIdle"))
            {
                _tutorialAnim.SetTrigger("CancelTutorial");
            }
        }

        public void RepeatCorrespondingTutorial()
        {
            
        }
    }
}
