/*
 * Runs a castle room's black hole spell. It reads tier data and a cooldown reduced by
 * spell-cooldown effects, counts that cooldown down each battle frame, and on ActivateBlackHole
 * spawns a BlackHoleEffect at a target point. The spawned effect calls OnBlackHoleDespawned when
 * it finishes shrinking, which clears the activated flag and only then restarts the full cooldown.
 * Stun either forces a live effect to start shrinking or, with no effect out, adds to the
 * remaining cooldown. _setAnimationToIdle gates status refreshes so the idle animation is set once
 * rather than every frame.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace SiegeCastles
{
    public class BlackHole : ActiveInteriorBase
    {
        [Header("Black Hole")]
        private bool _activated;
        /// <summary>
        /// While true, Update refreshes the status display. UpdateStatusDisplay clears it once idle
        /// or the activated state is shown, and Update sets it again on every frame the cooldown
        /// ticks.
        /// </summary>
        private bool _setAnimationToIdle = true;
        private BlackHoleItemData _blackHoleData;
        private BlackHoleEffect _activeEffect;
        public GameObject BlackHoleEffectPrefab;

        public bool IsActivated => _activated;

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            // The data is looked up by this interior's Tier, which base.Initialize has just copied
            // from the room data, so the base call must come first. CheckEffects reads
            // _blackHoleData, so it must follow.
            _blackHoleData = (BlackHoleItemData)ItemDataStore.Reference.InteriorData(RoomInterior.BlackHole, Tier);
            CheckEffects();
        }

        public void ResetInterior()
        {
            // Destroying the effect here does not go through OnBlackHoleDespawned. That is why the
            // flag and cooldown are reset directly, and a cooldown of zero makes the spell ready
            // at once.
            if (_activeEffect != null) Destroy(_activeEffect.gameObject);

            CoolDown = 0;
            _activated = false;
        }

        public override void Stun(float amount)
        {
            // While an effect is out, the stun is spent on cutting it short: the effect jumps to
            // its shrinking state and the amount is ignored.
            if (_activeEffect != null)
            {
                _activeEffect.Stun();
                return;
            }
            
            CoolDown += amount;

            // Example: CooldownTime 10, CoolDown 7, stun 5 gives 12, which is clamped back to 10.
            if (CoolDown > CooldownTime)
                CoolDown = CooldownTime;
        }

        public override void CheckEffects()
        {
            var baseCooldown = _blackHoleData.CooldownTime;
            // Example: base 20 with local modifier 0.1 and global 0.15 gives 20 * (1 - 0.1 - 0.15)
            // = 15 seconds.
            CooldownTime = CalculateNegativeModifierResult(EffectType.SpellCooldown, baseCooldown);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The effect is instantiated without a parent, so disabling this interior would not
            // remove it.
            if (_activeEffect != null) Destroy(_activeEffect.gameObject);
        }

        protected override void Update()
        {
            base.Update();

            if (!_inBattleState) return;

            if (_inBattleState && _setAnimationToIdle)
                UpdateStatusDisplay();

            // A cooldown that overshoots below zero is snapped to 0 on the next frame.
            // BlackHoleReadyToUse tests <= 0, so the overshoot still counts as ready.
            if (CoolDown > 0f)
            {
                CoolDown -= Time.deltaTime;
                _setAnimationToIdle = true;
            }
            else
                CoolDown = 0;
        }

        /// <summary>
        /// Does nothing here; the spell is triggered through ActivateBlackHole, which carries the
        /// target position.
        /// </summary>
        public override void UseAbility()
        {
        }

        public bool BlackHoleReadyToUse()
        {
            return CoolDown <= 0;
        }

        public void ActivateBlackHole(Vector2 targetPosition)
        {
            if (_activated)
                return;

            if (BlackHoleReadyToUse())
            {
                //Set bool back up, needed when state changes from station to battle
                _setAnimationToIdle = true;
                
                _activated = true;

                // Casting stays set for the whole life of the effect and is cleared in
                // OnBlackHoleDespawned.
                SetCasting(true);

                // Initialize must run before ActivateBlackHole: it resets the scale, sets the
                // Growing state and loads the timings that the effect's Update uses.
                _activeEffect = Instantiate(BlackHoleEffectPrefab).GetComponent<BlackHoleEffect>();
                _activeEffect.Initialize(_blackHoleData, this);
                _activeEffect.ActivateBlackHole(targetPosition);
            }
        }

        public void OnBlackHoleDespawned()
        {
            _activated = false;
            // The full cooldown starts only when the effect is gone, so time the effect spends
            // alive does not count toward it.
            CoolDown = CooldownTime;
            SetCasting(false);
        }

        public override void UpdateStatusDisplay()
        {
            if (BattleManagerBase.Instance.BattleResultState != BattleResultState.NotDefined)
                return;
            
            if (CoolDown > 0f)
                SetAnimationStateToCooldown(AnimationStateValue(CooldownTime - CoolDown, CooldownTime));
            else
            {
                SetAnimationStateToIdle();
                //needed for when state changes from station to battle
                _setAnimationToIdle = false;
            }

            // While an effect is out, this overrides the branch above with a cooldown display at 0
            // and stops further refreshes until the cooldown ticks again.
            if (_activated)
            {
                SetAnimationStateToCooldown(0);
                _setAnimationToIdle = false;
            }
        }
    }
}
