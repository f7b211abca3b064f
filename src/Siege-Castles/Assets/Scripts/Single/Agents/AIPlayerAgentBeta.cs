/*
 * AI agent that runs only while the battle state is OnBattle. It fires its castle's weapons every
 * frame while Active and handles castle interiors at randomized intervals drawn from its profile.
 * Initialize builds both modules from this agent, so it must run before Update does any work. The
 * F and S debug keys work even when the agent is inactive.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class AIPlayerAgentBeta : AIPlayerAgentBase
    {
        public bool DebugDraw;

        BetaWeaponModule _weaponModule;
        BetaInteriorModule _interiorModule;

        float _processingTimer;
        float _processingTimeTarget;

        /// <summary>
        /// AgentProfile must already be assigned, because the first interval is drawn from it here.
        /// Each weapon's current position is then stored as its original position.
        /// </summary>
        public override void Initialize()
        {
            _weaponModule = new BetaWeaponModule(this);
            _interiorModule = new BetaInteriorModule(this);
            UpdateProcessingTimeTarget();

            foreach (var weapon in Castle.Weapons)
            {
                if (weapon != null)
                {
                    weapon.SetOriginalPosition();
                }
            }
        }

        void Update()
        {
            if (BattleManagerBase.Instance.BattleState != BattleState.OnBattle)
                return;

            //debugging
            if (Utility.GetDebugKeyDown(KeyCode.F))
            {
                _weaponModule.FireWeapon(Castle, Castle.CurrentWeapon, InputManager.GetPointerPositionInWorld(), addError: false);
            }

            if (Utility.GetDebugKeyDown(KeyCode.S))
            {
                SwitchWeapon();
            }

            // Everything below this line is skipped for inactive agents, but the debug keys above
            // still work.
            if (!Active) return;
            
            _weaponModule.FireWeapons(Time.deltaTime);
            
            // Subtracting the target instead of zeroing keeps the overshoot. With a target of 0.5
            // and a timer of 0.52, the interiors step gets 0.5 and the timer carries 0.02 into the
            // next interval.
            _processingTimer += Time.deltaTime;
            if (_processingTimer > _processingTimeTarget)
            {
                _interiorModule.HandleInteriors(_processingTimeTarget);
                _processingTimer -= _processingTimeTarget;
                UpdateProcessingTimeTarget();
            }
        }

        /// <summary>
        /// ProcessingTime shifted by up to ±ProcessingTimeVariance, then clamped to 0.05–2 seconds.
        /// For example, 0.5 ± 0.3 gives a value between 0.2 and 0.8, while 1.9 ± 0.3 can reach 2.2
        /// and is clamped to 2.
        /// </summary>
        void UpdateProcessingTimeTarget()
        {
            _processingTimeTarget = Mathf.Clamp(AgentProfile.ProcessingTime + Random.Range(-1f, 1f) * AgentProfile.ProcessingTimeVariance,
                0.05f, 2f);
        }
    }
}
