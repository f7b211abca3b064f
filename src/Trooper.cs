/*
 * Drives one battle unit through a state machine that runs every frame. The unit marches toward
 * the enemy throne room and switches to melee or ranged combat when the detectors report an enemy
 * or the target throne. While fighting it drains hit points or room HP per second. Same-side units
 * that bump while marching either swap places, which brings archers forward, or pause and resume
 * when contact ends. Archers aim through the projectile launcher with wind compensation and aiming
 * error, and Initialize must run after Awake so stats and the castle's attacker list are set
 * before Update uses them.
 */
using System.Collections;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class Trooper : BaseTrooper
    {
        [SerializeField]
        private Trooper _targetTrooper;
        [SerializeField]
        private ProjectileLauncher _projectileLauncher;
        [SerializeField]
        private float _attackPower, _siegePower, _timer;

        [SerializeField]
        private CircleCollider2D _rangeAttackDetector;
        private float _originalRange;

        [SerializeField]
        private GameObject _christmasHat;

        protected override void Awake()
        {
            base.Awake();
            // Units start marching; Initialize later supplies the stats that Moving needs.
            ChangeState(UnitState.Moving);
            if (_rangeAttackDetector != null)
            {
                _originalRange = _rangeAttackDetector.radius;
            }

            // Random.Range with int bounds excludes the top value, so the hat appears on about one
            // unit in three while the named event is active.
            if (GenericManager<EventManager>.Instance.IsEventActive("winter-holidays-2021") && _christmasHat != null && Random.Range(0, 3) == 0)
            {
                _christmasHat.SetActive(true);
            }
        }

        /// <summary>
        /// Pauses for the given seconds, then returns to Idle only if nothing else changed the
        /// state in the meantime.
        /// </summary>
        protected IEnumerator WaitForIdle(float time)
        {
            ChangeState(UnitState.Wait);
            yield return new WaitForSeconds(time);
            if (UnitState == UnitState.Wait)
            {
                ChangeState(UnitState.Idle);
            }
        }

        public override void Initialize(CastleID owner, Garrison spawnerGarrison, Castle castle, int tier, Effects localEffects, Effects globalEffects)
        {
            base.Initialize(owner, spawnerGarrison, castle, tier, localEffects, globalEffects);
            _attackPower = Effects.CalculatePositiveModifierResult(localEffects, globalEffects, EffectType.TroopAttackPower, TrooperData.UnitAttackPower);
            _siegePower = Effects.CalculatePositiveModifierResult(localEffects, globalEffects, EffectType.TroopSiegePower, TrooperData.UnitSiegePower);
            if (_projectileLauncher != null)
            {
                // A unit with a launcher must have ArcherData as its tier data, or this cast
                // throws.
                _projectileLauncher.ArcherData = (ArcherData)TrooperData;
                _projectileLauncher.ReloadProjectile();
            }
            // Registers with the castle; Dead removes it again.
            Castle.AttackingTrooper.Add(this);
        }
        protected override void Update()
        {
            base.Update();

            // Recomputed each frame so a unit that passes its target turns around. The integer
            // value of AttackDir flips the sprite through its scale here and gives the velocity
            // its sign in Moving.
            DecideAttackDirection();
            transform.localScale = new Vector2((int)AttackDir, 1);
            _animator.SetBool("Grounded", true);

            switch (UnitState)
            {
                case UnitState.Idle: Idle(); break;
                case UnitState.Moving: Moving(); break;
                case UnitState.Fighting: Fighting(); break;
                case UnitState.Dead: Dead(); break;
                case UnitState.SiegeFight: SiegeFight(); break;
                case UnitState.SiegeShoot: SiegeShoot(); break;
                case UnitState.Shooting: Shooting(); break;
                case UnitState.Wait: Wait(); break;
            }

            // Siege power grows by 1% each time more than a second has accumulated. After 10 ticks
            // it is about 1.105 times the starting value.
            _timer += Time.deltaTime;
            if (_timer > 1)
            {
                _siegePower *= 1.01f;
                _timer = 0;
            }

            // Checked after the state step, so the Dead branch removes the unit on the next frame.
            if (UnitHP <= 0 && UnitState != UnitState.Dead)
            {
                ChangeState(UnitState.Dead);
            }
        }

        /// <summary>
        /// Keeps the animator's State integer in step with UnitState, so every state change goes
        /// through here.
        /// </summary>
        void ChangeState(UnitState state)
        {
            _animator.SetInteger("State", (int)state);
            UnitState = state;
        }
        /// <summary>
        /// Physical unit interactions.
        /// </summary>
        public void OnFighting(Collider2D collision)
        {
            // Melee contact can interrupt Shooting, but not Fighting or the siege states. Only
            // this unit's target throne room starts a siege, not its own.
            if (UnitState == UnitState.Idle || UnitState == UnitState.Moving || UnitState == UnitState.Shooting)
            {
                if (collision.CompareTag("Trooper"))
                {
                    Trooper trooper = collision.GetComponent<Trooper>();
                    if (trooper.UnitSide != UnitSide)
                    {
                        _targetTrooper = trooper;
                        ChangeState(UnitState.Fighting);
                    }
                }
                else if (collision.CompareTag("Throne") && collision.gameObject == _targetThroneRoom.gameObject)
                {
                    _targetTrooper = null;
                    ChangeState(UnitState.SiegeFight);
                }
            }
        }
        /// <summary>
        /// Range interactions.
        /// </summary>
        public void OnShooting(Collider2D collision)
        {
            // Ranged detection starts shooting only from Idle or Moving, so shooting never
            // replaces a melee fight.
            if (UnitState == UnitState.Idle || UnitState == UnitState.Moving)
            {
                if (collision.CompareTag("Trooper"))
                {
                    Trooper trooper = collision.GetComponent<Trooper>();
                    if (trooper.UnitSide != UnitSide)
                    {
                        _targetTrooper = trooper;
                        ChangeState(UnitState.Shooting);
                    }
                }
                else if (collision.CompareTag("Throne") && collision.gameObject == _targetThroneRoom.gameObject)
                {
                    _targetTrooper = null;
                    ChangeState(UnitState.SiegeShoot);
                }
            }
        }

        IEnumerator ChangePosition(Trooper otherTrooper, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);

            // Either unit may have died or been destroyed during the delay, in which case the swap
            // is dropped. The flag is cleared on both paths so new swaps can start.
            if (otherTrooper.UnitState == UnitState.Dead || UnitState == UnitState.Dead ||
                otherTrooper.gameObject.IsDestroyed() || gameObject.IsDestroyed()) 
            {
                _isSwapping = false;
                yield break;
            }
            var otherTransform = otherTrooper.transform;
            var otherPosition = otherTransform.position;
            otherTransform.position = transform.position;
            transform.position = otherPosition;
            _isSwapping = false;
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (UnitState == UnitState.Moving)
            {
                if (collision.gameObject.CompareTag("Trooper"))
                {
                    Trooper trooper = collision.gameObject.GetComponent<Trooper>();
                    if (trooper.UnitSide == this.UnitSide)
                    {
                        switch (AttackDir)
                        {
                            case AttackDirection.RightToLeft:
                                {
                                    // Reacts only to a same-side unit ahead in the marching
                                    // direction. The flag stops a second swap from starting while
                                    // one is pending.
                                    if (trooper.transform.position.x <= transform.position.x && !_isSwapping)
                                    {
                                        // A melee unit moves behind an archer ahead of it, and an
                                        // archer passes another archer that is shooting the
                                        // throne. Every other blockage makes this unit wait.
                                        if ((!IsArcher && trooper.IsArcher) ||
                                            (IsArcher && trooper.IsArcher && trooper.UnitState == UnitState.SiegeShoot))
                                        {
                                            _isSwapping = true;
                                            StartCoroutine(ChangePosition(trooper, 0.45f));
                                        }
                                        else
                                        {
                                            StartCoroutine(WaitForIdle(1));
                                        }
                                    }
                                    break;
                                }
                            case AttackDirection.LeftToRight:
                                {
                                    if (trooper.transform.position.x >= transform.position.x && !_isSwapping)
                                    {
                                        if ((!IsArcher && trooper.IsArcher) ||
                                            (IsArcher && trooper.IsArcher && trooper.UnitState == UnitState.SiegeShoot))
                                        {
                                            _isSwapping = true;
                                            StartCoroutine(ChangePosition(trooper, 0.45f));
                                        }
                                        else
                                        {
                                            StartCoroutine(WaitForIdle(1));
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }
        private void OnCollisionExit2D(Collision2D collision)
        {
            // Losing contact with a unit lets a paused unit march again.
            if (UnitState == UnitState.Idle || UnitState == UnitState.Wait)
            {
                if (collision.gameObject.CompareTag("Trooper"))
                {
                    ChangeState(UnitState.Moving);
                }
            }
        }
        private void Moving()
        {
            if (!IsFrontOfThroneRoom)
            {
                // Pushes only when slower than MovementSpeed and grounded. It sets a purely
                // horizontal velocity, dropping any vertical speed.
                if (_rB2D.velocity.magnitude < MovementSpeed && _grounded)
                {
                    _rB2D.velocity = new Vector2((int)AttackDir * MovementSpeed, 0);
                }
            }
            else
            {
                ChangeState(UnitState.Idle);
            }
        }
        private void Idle()
        {
        }
        private void Wait()
        {

        }

        private void Fighting()
        {
            if (_targetTrooper != null)
            {
                ChangeBattleAnimation();
                // Damage per second equals _attackPower; for example, 10 power over 0.5 s removes
                // 5 HP from the target. A destroyed target compares equal to null in Unity, which
                // returns this unit to Moving.
                _targetTrooper.UnitHP -= Time.deltaTime * _attackPower;
            }
            else
            {
                ChangeState(UnitState.Moving);
            }
        }

        private void ChangeBattleAnimation()
        {
            if(_animator.GetCurrentAnimatorStateInfo(0).IsTag("Fighting"))
            {
                _animator.SetInteger("BattleMove", Random.Range(1, 6));
            }
        }

        private void SiegeFight()
        {
            if (_targetThroneRoom != null && !_targetThroneRoom.Destroyed)
            {
                ChangeBattleAnimation();
                // Room HP drops by _siegePower per second, and that power keeps growing in Update.
                _targetThroneRoom.CastleRoom.RoomHP -= Time.deltaTime * _siegePower;
            }

            else
            {
                ChangeState(UnitState.Idle);
            }
        }
        private void SiegeShoot()
        {
            if (_targetThroneRoom != null && !_targetThroneRoom.Destroyed)
            {
                SetLauncher(_targetThroneRoom.transform.position);
            }
            else
            {
                ChangeState(UnitState.Moving);
            }
        }

        private void Shooting()
        {
            if (_targetTrooper != null)
            {
                SetLauncher(_targetTrooper.Offset);
            }
            else
            {
                ChangeState(UnitState.Moving);
            }
        }

        /// <summary>
        /// Only sets aim values on the launcher; the projectile itself is released in
        /// LaunchProjectile.
        /// </summary>
        void SetLauncher(Vector2 targetPosition)
        {
            if (_projectileLauncher != null)
            {
                ArcherData archerData = (ArcherData)TrooperData;
                _ = GenericManager<StateManager>.Instance.ConfigurationPreset.CommonAIConfiguration;
                // Wind acts as a horizontal acceleration divided by ammo mass. Gravity is the
                // world's vertical gravity times the ammo's factor.
                float wind = BattleManagerBase.Instance.WindPower / archerData.AmmoMass;
                float gravity = Physics2D.gravity.y * archerData.AmmoGravity;
                
                float powerDeviance = archerData.LaunchPowerDeviance;
                // Power varies by up to ±LaunchPowerDeviance around 1. For example, a deviance of
                // 0.1 gives 0.9 to 1.1 times the start speed.
                float normalizedPower = 1 + Random.Range(-powerDeviance, powerDeviance);
                float power = normalizedPower * archerData.ProjectileStartSpeed;
                Vector2 origin = _projectileLauncher.Holder.position;
                float angle = AIUtility.GetTargetingAngle(origin, targetPosition, power, gravity);

                // Second pass compensates the wind's effect for long range shots
                float distance = Mathf.Abs(origin.x - targetPosition.x);
                // Flight time is approximated from horizontal speed: 20 units at speed 10 and
                // angle 0 gives 2 s. The target then shifts by half the wind times t² against the
                // wind, and the angle is computed again.
                float time = distance / (Mathf.Cos(angle) * power);
                Vector2 fixedTarget = targetPosition - Vector2.right * wind * 0.5f * time * time;
                angle = AIUtility.GetTargetingAngle(origin, fixedTarget, power, gravity);
                // Adds a fixed 1.5 degrees after the second aim.
                angle += 1.5f * Mathf.Deg2Rad;

                // Add deviance by competence:
                float degreeDeviance = archerData.AimingErrorDegrees * Mathf.Deg2Rad;
                degreeDeviance = degreeDeviance * (1-(archerData.Competence/100)); // This is our competence lacking
                // This is randomizer with position for bell curve:
                degreeDeviance *= (1-Mathf.Cos(Random.Range(-0.5f, 0.5f) * Mathf.PI));
                // The factor 1 - cos(rπ), with r in [-0.5, 0.5], ranges from 0 to 1. With zero
                // competence and 10 degrees of aiming error, r = 0.25 adds about 2.9 degrees.
                angle += degreeDeviance;
                
                _projectileLauncher.LaunchAngle = angle;
                // Stores the multiplier rather than the final power, because LaunchProjectile
                // multiplies by the start speed itself.
                _projectileLauncher.LaunchPower = normalizedPower;
                // Passing the scale makes the launch mirror the unit's facing.
                _projectileLauncher.LaunchScale = transform.localScale;
                _projectileLauncher.Castle = Castle;
            }
        }

        private void Dead()
        {
            // Leaves the castle's attacker list before the object is destroyed.
            Castle.AttackingTrooper.Remove(this);
            Destroy(gameObject);
        }
    }
}
