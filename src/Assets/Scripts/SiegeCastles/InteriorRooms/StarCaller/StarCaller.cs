/*
 * Spawns meteors around its castle on a repeating cooldown during battle. Initialize copies tier
 * data, applies spell-cooldown effects and starts a full cooldown; Update counts it down and calls
 * UseAbility at zero. UseAbility restarts the cooldown and launches a coroutine that waits a
 * per-castle stagger, then spawns a row of AsteroidBattle projectiles spread horizontally around
 * the castle's position. Each projectile is configured and registered in the castle's
 * FlyingStarCallerProjectiles list, and EndDelay keeps IsActivated true for a while after launch.
 * Stun pushes the cooldown back, capped at its full length.
 */
using System.Collections;
using UnityEngine;

namespace SiegeCastles
{
    public class StarCaller : ActiveInteriorBase
    {
        [Header("StarCaller")]
        [SerializeField]
        [Tooltip("Projectile GameObject")]
        private GameObject _starCallerProjectile;
        private AsteroidRainDirection fallingDirection;
        private bool _activated;
        private int _numberOfProjectiles;

        private StarCallerItemData _starCallerData;

        private float _castleScale;
        private float _horizontalSpread;
        private float _projectileMass;
        private float _projectileSize;
        private float _fallingSpeed;
        private float _fallingAngle;
        private float _fallingHorizontalOffset;
        private float _damage;
        private float _firstLaunchDelay;

        /// <summary>
        /// False before Initialize. Otherwise true while EndDelay runs, or once the cooldown drops
        /// below EndDelayTimeBeforeLaunch; for example, with 2 seconds before launch and 1.5 left,
        /// it is true.
        /// </summary>
        public bool IsActivated => _starCallerData != null && (EndDelay > 0 || CoolDown < _starCallerData.EndDelayTimeBeforeLaunch);

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            
            _starCallerData = (StarCallerItemData)ItemDataStore.Reference.InteriorData(RoomInterior.StarCaller, Tier);

            _numberOfProjectiles = _starCallerData.NumberOfProjectiles;
            _horizontalSpread = _starCallerData.HorizontalSpread;
            _castleScale = Castle.transform.localScale.x;
            _projectileMass = _starCallerData.ProjectileMass;
            _projectileSize = _starCallerData.ProjectileScale;
            _damage = _starCallerData.Damage;
            fallingDirection = _starCallerData.FallingDirection;
            _fallingSpeed = _starCallerData.FallingSpeed;
            _fallingAngle =_starCallerData.FallingAngle;
            _fallingHorizontalOffset = _starCallerData.FallingHorizontalOffset;
            // This star caller's index in the castle's list, used as seconds of stagger (0, 1, 2
            // and so on). LaunchDelay zeroes it, so it applies only to the first launch.
            _firstLaunchDelay = Castle.StarCallerList.IndexOf(this);
            
            CheckEffects();

            // Starting from a full cooldown means nothing launches on the first battle frame.
            CoolDown = CooldownTime;
        }

        public override void CheckEffects()
        {
            var baseCooldown = _starCallerData.CooldownTime;

            CooldownTime = CalculateNegativeModifierResult(EffectType.SpellCooldown, baseCooldown);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void Update()
        {
            base.Update();

            if (!_inBattleState) return;

            // Unlike BlackHole, the display refreshes on every battle frame.
            UpdateStatusDisplay();

            if (EndDelay > 0)
                EndDelay -= Time.deltaTime;

            if (EndDelay < 0)
                EndDelay = 0;
            
            // UseAbility resets the cooldown when it fires, so this triggers once per cycle.
            if (CoolDown > 0f)
                CoolDown -= Time.deltaTime;
            else
                UseAbility();

            // The debug key zeroes the cooldown, so a launch starts on the next frame.
            if (Utility.GetDebugKeyDown("b"))
            {
                CoolDown = 0;
            }
            
            // The castle scale is refreshed each frame and passed to projectiles when they launch.
            _castleScale = Castle.transform.localScale.x;
        }

        public override void UseAbility()
        {
            //Cant use when over
            if (BattleManagerBase.Instance.BattleResultState != BattleResultState.NotDefined)
                return;
            
            if (CoolDown > 0f)
                return;

            // The cooldown restarts before the stagger wait, so the stagger delays the launch
            // without lengthening the cycle.
            CoolDown = CooldownTime;

            // Outside battle the cooldown still resets, but nothing launches.
            if (_inBattleState)
                StartCoroutine(LaunchDelay());
        }

        public override void Stun(float amount)
        {
            CoolDown += amount;
            if (CoolDown > CooldownTime)
                CoolDown = CooldownTime;
        }

        private IEnumerator LaunchDelay()
        {
            // If there are multiple starcatchers, set them off at different times
            yield return new WaitForSeconds(_firstLaunchDelay);
            LaunchMeteors();
            _firstLaunchDelay = 0;
        }

        private void LaunchMeteors()
        {
            for (var i = 0; i < _numberOfProjectiles; i++)
            {
                // Example: 4 projectiles with spread 2 give val 4 and x offsets -4, -2, 0, 2. The
                // int Random.Range picks a y offset from -8 to 1.
                var val = (_numberOfProjectiles * _horizontalSpread) / 2;
                var targetOffset = Castle.transform.position +
                           new Vector3(-val + _horizontalSpread * i, Random.Range(-8, 2), 0);

                var newProjectile = Instantiate(_starCallerProjectile, targetOffset, 
                    Quaternion.identity).GetComponent<AsteroidBattle>();
                
                newProjectile.SetAsteroidData(_projectileMass, _castleScale, _projectileSize, _damage, 
                    fallingDirection, _fallingSpeed, _fallingAngle, _fallingHorizontalOffset);
                
                Castle.FlyingStarCallerProjectiles.Add(newProjectile);
                newProjectile.Castle = Castle;
                newProjectile.ActiveInFlight = true;
            }
            
            // EndDelay counts from the actual launch, not from the cooldown reset.
            EndDelay = _starCallerData.EndDelayTimeAfterLaunch;
        }

        public override void UpdateStatusDisplay()
        {
            if (BattleManagerBase.Instance.BattleResultState != BattleResultState.NotDefined)
                return;
            
            if (CoolDown > 0f)
                SetAnimationStateToCooldown(AnimationStateValue(CooldownTime - CoolDown, CooldownTime));
            else
                SetAnimationStateToIdle();

            if (_activated)
                SetAnimationStateToCooldown(0);
        }
    }
}
