/*
 * Shared base for room interiors that have an ability the player can tap, built on InteriorBase.
 * Subclasses supply UseAbility and UpdateStatusDisplay. They drive the cooldown frame bar through
 * the helpers here: the cooldown clip is frozen at a normalized time (elapsed over total), and the
 * idle clip plays once the ability is ready. The frame bar object is shown only on castle A's
 * interiors.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class ActiveInteriorBase : InteriorBase
    {
        [Header("Active Interior Base")]
        [SerializeField] protected Animator _cooldownAnimator;
        [Tooltip("Give here reference to SC_BattleInterior_FrameBar")]
        [SerializeField] protected GameObject _sC_BattleInterior_FrameBar;
        public float CooldownTime;
        public float CoolDown;
        public float EndDelay;
        public bool Selected;
        
        protected enum AnimationClips
        {
            SC_UIBI_FrameBar_Main_Idle_01,
            SC_UI_Powerbar_Main_Cooldown_01,
        }

        public abstract void UseAbility();
        
        public abstract void UpdateStatusDisplay();
        
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnDisable()
        {
            MoveCharacter(false);
        }

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            if (Castle.ID == CastleID.CastleA)
            {
                _sC_BattleInterior_FrameBar.SetActive(true);
            }
            else
            {
                _sC_BattleInterior_FrameBar.SetActive(false);
            }
        }

        protected virtual void Update()
        {
        }

        public bool InteriorTouched()
        {
            var distance = Vector2.Distance(InputManager.TouchPositionInWorld(), new Vector2(transform.position.x, transform.position.y));
            // A touch counts only within 2.5 world units of the interior's x/y position, and only
            // in the frame when mouse button 0 goes down. Holding or dragging onto the interior
            // does not trigger it.
            return (distance < 2.5f && InputManager.IsMouseButtonDown(0));
        }

        protected void SetAnimationStateToCooldown(float animationState)
        {
            if (_cooldownAnimator.gameObject.activeSelf)
            {
                // Speed 0 freezes the cooldown clip, so animationState (0 to 1) alone decides how
                // full the bar looks. For example, 0.25 holds the bar at a quarter.
                _cooldownAnimator.speed = 0;
                _cooldownAnimator.Play(AnimationClips.SC_UI_Powerbar_Main_Cooldown_01.ToString(), 0, animationState);
            }
        }

        protected void SetAnimationStateToIdle()
        {
            if (_cooldownAnimator.gameObject.activeSelf)
            {
                // Speed goes back to 1 so the idle clip plays normally after the frozen cooldown
                // pose.
                _cooldownAnimator.speed = 1;
                _cooldownAnimator.Play(AnimationClips.SC_UIBI_FrameBar_Main_Idle_01.ToString());
            }
        }

        protected float AnimationStateValue(float currentValue, float maxValue)
        {
            // Returns a 0–1 progress fraction. For example, CooldownTime 8 with 6 seconds left
            // gives (8 − 6) / 8 = 0.25. With a maxValue of 0 this float division gives infinity or
            // NaN rather than throwing.
            return currentValue / maxValue;
        }

        public void SetCasting(bool value)
        {
            if (_characterAnimator != null && _characterAnimator.gameObject.activeInHierarchy)
            {
                _characterAnimator.SetBool("Cast", value);
            }
        }
    }
}
