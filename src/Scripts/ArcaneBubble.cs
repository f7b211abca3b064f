/*
 * A castle-room shield that grows a separate bubble object over the room when triggered, holds it
 * for a set time, then shrinks it and starts a cooldown. Initialize loads the tier data, detaches
 * the bubble from the room and colors it. Update runs in battle and ticks the cooldown. It also
 * turns the bubble colliders on only during a shield cycle and calls Grow or Shrink according to
 * the shield timer. ActivateBubble starts a cycle only when the cooldown is zero and no shield is
 * up. Stun either ends an active shield or lengthens the cooldown.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class ArcaneBubble : ActiveInteriorBase
    {
        [Header("Arcane Bubble")] 
        [SerializeField]
        private AnimationCurve _growthCurve = default;
        [SerializeField]
        [Tooltip("Fill this in inspector with reference to BubbleCollider")]
        private CircleCollider2D _cC2D;
        [SerializeField]
        [Tooltip("Fill this in inspector with reference to BubbleTrigger")]
        private CircleCollider2D _cC2DTrigger;
        [SerializeField]
        [Tooltip("Fill this in inspector with reference to bubble")]
        private Transform _bubble;
        [SerializeField] private MeshRenderer _mRenderer;
        [SerializeField] private SpriteRenderer _sRend;

        #region Private variables
        
        private bool _activated;
        private float _scaleT;
        private float _timer;
	
        private float _growthSpeed;
        private float _shieldTime;
	
        private Color _edgeColor;
        private Color _centerColor;
        private float _size;
        
        private float _maxSize;
        public float MaxSize
        {
            get
            {
                // Computed once and cached, with 0 meaning "not yet computed", so a result of 0 is
                // worked out again on every read. Example: curve value 1 at t = 1, shield size 2,
                // collider scale 1.5 and radius 0.5 give 1 × 2 × 1.5 × 0.5 = 1.5.
                if (_maxSize != 0f) return _maxSize;
                _maxSize = _growthCurve.Evaluate(1) * _size * _cC2D.transform.localScale.x * _cC2D.radius;
                return _maxSize;
            }
        }

        private ArcaneBubbleItemData _arcaneBubbleData;
        
        /// <summary>
        /// Sent to the animator's "state" integer as None 0, ToActivated 1, ToCooldown 2, ToReady
        /// 3.
        /// </summary>
        private enum AnimatorStates
        {
            None,
            ToActivated,
            ToCooldown,
            ToReady
        }
        #endregion

        /// <summary>
        /// While true, Update pushes the frame bar state each frame. UpdateStatusDisplay clears it
        /// once the bar is idle or the shield is up. Cooldown ticks or activation set it again.
        /// </summary>
        private bool _setAnimationToIdle = true;

        protected override void Awake()
        {
            base.Awake();
        }

        public void ChangeRemainingTime(float amount)
        {
            // The absolute value is added, so any amount, positive or negative, moves the shield
            // closer to its shield time and to shrinking.
            _timer += Mathf.Abs(amount);
        }

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            _arcaneBubbleData = (ArcaneBubbleItemData) ItemDataStore.Reference.InteriorData(RoomInterior.ArcaneShield, Tier);
            _growthSpeed = _arcaneBubbleData.GrowthSpeed;
            _shieldTime = _arcaneBubbleData.ShieldTime;
            _size = _arcaneBubbleData.ShieldSize;
            _edgeColor = _arcaneBubbleData.ShieldEdgeColor;
            _centerColor = _arcaneBubbleData.ShieldCenterColor;
            // The bubble starts at zero scale and is unparented, so it keeps its own world
            // transform apart from the room. ActivateBubble later moves it onto the room.
            _bubble.localScale = new Vector3(0, 0, 0);
            _bubble.SetParent(null); 
            _cC2D.sharedMaterial = _arcaneBubbleData.PhysicsMaterial;
            _sRend.color = _edgeColor;
            _mRenderer.material.color = _centerColor;
            if (_inKingdom)
            {
                Animator.Play("SC_Core_CRI_ArcaneShield_Cooldown_01");
            }
            CheckEffects();
        }
        
        public void ResetInterior()
        {
            _timer = 0;
            CoolDown = 0;
        }

        public override void CheckEffects()
        {
            var ctd = ((ArcaneBubbleItemData) ItemDataStore.Reference.InteriorData(RoomInterior.ArcaneShield, Tier)).CooldownTime;
            // The tier's base cooldown is passed through the spell cooldown effect modifier.
            CooldownTime = CalculateNegativeModifierResult(EffectType.SpellCooldown, ctd);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // The bubble was unparented in Initialize, so it is not destroyed along with this
            // object and has to be destroyed here.
            if (_bubble != null)
                Destroy(_bubble.gameObject);
        }

        protected override void Update()
        {
            base.Update();
            if (_inBattleState)
            {
                if (BattleManagerBase.Instance.BattleState == BattleState.OnBattle)
                {
                    // Both colliders follow the active flag, so the bubble blocks and triggers
                    // only during a shield cycle, including the shrink phase.
                    _cC2D.enabled = _activated;
                    _cC2DTrigger.enabled = _activated;
                    
                if (_inBattleState)
                {
                    if (_setAnimationToIdle) UpdateStatusDisplay();
                }

                    // Counts down by frame time and stops at exactly 0. Each frame with time left
                    // also re-arms the status display update.
                    if (CoolDown > 0f)
                    {
                        CoolDown -= Time.deltaTime;
                        _setAnimationToIdle = true;
                    }
                    else { CoolDown = 0f; }
                    
                    if (Utility.GetDebugKeyDown("b") && Utility.TestFloatEquals(CoolDown, 0f, 0.001f))
                    {
                        _activated = true;
                    }

                    if (Utility.TestFloatEquals(CoolDown, 0f, 0.001f) && _activated == false)
                    {
                        CoolDown = 0f;
                        ManipulateAnimator(AnimatorStates.ToReady, 1f);
                    }
                }

                if (_activated)
                {
                    // The bubble grows while the timer is under shield time. For example, a shield
                    // time of 5 gives five seconds of Grow, and after that Shrink runs each frame.
                    _timer += Time.deltaTime;
                    if (_timer < _shieldTime)
                    {
                        Grow();                        
                    }
                    else
                    {
                        Shrink();
                    }
                }
            }
        }
        
        public override void UseAbility()
        {
            ActivateBubble();
        }

        public bool ShieldUpOrReadyToUse()
        {
            // Also true while the shield is growing, because CoolDown stays 0 until Shrink starts.
            // ShieldReadyToUse also rules out an active shield.
            return Utility.TestFloatEquals(CoolDown, 0f, 0.001f);
        }
	
        public bool ShieldReadyToUse()
        {
            return (Utility.TestFloatEquals(CoolDown, 0f, 0.001f) && _activated == false);
        }

        public void ActivateBubble()
        {
            if (ShieldReadyToUse() && GenericManager<StateManager>.Instance.CurrentState == GameState.Battle && BattleManagerBase.Instance.BattleState == BattleState.OnBattle)
            {
                _setAnimationToIdle = true;
                _activated = true;
                if (_bubble != null)
                {
                    _bubble.position = transform.position;
                    
                    ManipulateAnimator(AnimatorStates.ToActivated, 1f);
                    SetCasting(true);
                }
            }
        }
	
        // Pause magic.
        public override void Stun(float amount)
        {
            // An active shield jumps straight to shrinking. Otherwise the amount lengthens the
            // cooldown, capped at CooldownTime: 2 left plus 5 with a cooldown time of 6 ends at 6.
            if (_activated)
                _timer = _shieldTime;
            else
            {
                CoolDown += amount;
                if (CoolDown > CooldownTime)
                {
                    CoolDown = CooldownTime;
                }
            }
        }
	
        private void Grow()
        {
            // The clamp runs before the increment, so the parameter can pass 1 by one frame's
            // step. The curve value at that parameter times the shield size gives a uniform scale.
            _scaleT = Mathf.Clamp(_scaleT, 0f, 1f);
            _scaleT += Time.deltaTime * _growthSpeed;
            float parameter = _growthCurve.Evaluate(_scaleT) * _size;
            _bubble.localScale = new Vector3(parameter, parameter, parameter);
        }
	
        private void Shrink()
        {
            _scaleT -= Time.deltaTime * _growthSpeed;
            // CoolDown is held at full on every shrinking frame, so the countdown in Update starts
            // only after the bubble has fully shrunk.
            CoolDown = CooldownTime;
            
            // Dropping below 0 ends the cycle: timer and parameter reset, the shield goes
            // inactive, the animator moves to ToCooldown and casting stops.
            if (_scaleT < 0f)
            {
                _timer = 0f;
                _scaleT = 0f;
                _activated = false;
                int clipsCount = Animator.GetCurrentAnimatorClipInfo(0).Length;
                ManipulateAnimator(AnimatorStates.ToCooldown, AnimSpeedSynchronizedWithCooldown(CooldownTime,clipsCount));
                SetCasting(false);
            }
            float parameter = _growthCurve.Evaluate(_scaleT) * _size;
            _bubble.localScale = new Vector3(parameter, parameter, parameter);
        }

        private float AnimSpeedSynchronizedWithCooldown(float cooldownTime, float animClipTime)
        {
            return animClipTime / cooldownTime;
        }

        private void ManipulateAnimator(AnimatorStates toState, float animSpeed)
        {
            Animator.SetInteger("state", (int)toState);
            Animator.speed = animSpeed;
        }
        
        public override void UpdateStatusDisplay()
        {
            if (CoolDown > 0f)
            {
                // Cooldown progress is shown as elapsed over total. An active shield then
                // overrides it with the bar at 0.
                SetAnimationStateToCooldown(AnimationStateValue(CooldownTime - CoolDown, CooldownTime));
            }
            else
            {
                SetAnimationStateToIdle();
                _setAnimationToIdle = false;
            }

            if (_activated)
            {
                SetAnimationStateToCooldown(0f);
                _setAnimationToIdle = false;
            }
        }
    }
}
