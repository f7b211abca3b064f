using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Chooses targets for the agent's castle weapons by room priorities and aims them, firing one
    /// weapon per global cooldown.
    /// </summary>
    public class BetaWeaponModule : BetaModuleBase
    {
        List<WeaponTarget> _allWeaponTargets = new List<WeaponTarget> {
            WeaponTarget.Interception,
            WeaponTarget.King,
            WeaponTarget.Troops,
            WeaponTarget.Weapons
        };

        List<(float threat, List<Projectile> targets)> _interceptTargets;
        List<(float threat, List<TowerWeaponBase> targets)> _weaponTargets;

        /// <summary>
        /// Reused for each weapon and cleared before filling, to avoid a new list per shot.
        /// </summary>
        List<(int priority, FindTargetRoutine method)> _weaponPriorities = new List<(int, FindTargetRoutine)>();

        float    _weaponCooldown   = 0;
        /// <summary>
        /// Resolved on every access, so the threshold properties below always read the current
        /// preset.
        /// </summary>
        CommonAIConfiguration AIConfig => UnityUtilities.GenericManager<StateManager>.Instance.ConfigurationPreset.CommonAIConfiguration;
        LayerMask _wallHitLayer { get => AIConfig.WallHitMask; }

        // Distance between troop and weapon for interception 
        float _troopInterceptNearThresholdForCatapult   { get => AIConfig.TroopInterceptNearThresholdCatapult; }
        float _troopInterceptNearThresholdForTrebutchet { get => AIConfig.TroopInterceptNearThresholdTrebutchet; }
        float _troopInterceptNearThresholdForBallista   { get => AIConfig.TroopInterceptNearThresholdBallista; }
        float _troopInterceptNearThresholdForCannon     { get => AIConfig.TroopInterceptNearThresholdCannon; }
        float _troopInterceptFarThreshold               { get => AIConfig.TroopInterceptFarThreshold; }
        // Ignores intercept targets that are located close to own troops
        float _troopInterceptNearOwnTroopsThreshold     { get => AIConfig.TroopInterceptNearOwnTroopsThreshold; }

        // Distance between projectile and weapon for interception 
        float _projectileInterceptNearThreshold { get => AIConfig.ProjectileInterceptNearThreshold; }
        float _projectileInterceptFarThreshold  { get => AIConfig.ProjectileInterceptFarThreshold; }

        public BetaWeaponModule(AIPlayerAgentBeta agent)
        {
            _agent = agent;
            // Each threat level is paired with a projectile list; the pairs are re-sorted by
            // threat before every search.
            _interceptTargets =
                new List<(float threat, List<Projectile> targets)> {
                    (_agent.AgentProfile.BallistaProjectileThreatLevel,_agent.EnemyCastle.FlyingBallistaProjectiles),
                    (_agent.AgentProfile.CatapultProjectileThreatLevel,_agent.EnemyCastle.FlyingCatapultProjectiles),
                    (_agent.AgentProfile.CannonProjectileThreatLevel,_agent.EnemyCastle.FlyingCannonProjectiles),
                    (_agent.AgentProfile.TrebuchetProjectileThreatLevel,_agent.EnemyCastle.FlyingTrebuchetProjectiles)
                };

            // These per-type lists are filtered once here, so FindWeaponTarget checks IsAlive and
            // activeInHierarchy to skip weapons that are gone since.
            _weaponTargets =
                new List<(float threat, List<TowerWeaponBase> targets)> {
                    ( _agent.AgentProfile.BallistaThreatLevel,       _agent.EnemyCastle.Weapons.Where(weapon=> weapon != null && weapon.WeaponType == TowerTopArmStatus.Ballista).ToList() ),
                    ( _agent.AgentProfile.CatapultThreatLevel,       _agent.EnemyCastle.Weapons.Where(weapon=> weapon != null && weapon.WeaponType == TowerTopArmStatus.Catapult).ToList() ),
                    ( _agent.AgentProfile.CannonThreatLevel,         _agent.EnemyCastle.Weapons.Where(weapon=> weapon != null && weapon.WeaponType == TowerTopArmStatus.Cannon).ToList() ),
                    ( _agent.AgentProfile.TrebuchetThreatLevel,      _agent.EnemyCastle.Weapons.Where(weapon=> weapon != null && weapon.WeaponType == TowerTopArmStatus.Trebutchet).ToList() )
                };

        }

        /// <summary>
        /// Takes for each weapon ready to fire the best target and fires.
        /// </summary>
        public void FireWeapons(float dt)
        {
            _weaponCooldown += dt;

            // Only launch weapons every n seconds
            if(_weaponCooldown < _agent.AgentProfile.GlobalWeaponCooldown)
                return;

            // Reset to zero rather than subtracting the period, so any time beyond the cooldown is
            // dropped. Example: cooldown 2 with dt 0.5 fires on every fourth call.
            _weaponCooldown = 0.0f;

            // Both branches at the bottom of this loop break, so at most the first ready weapon
            // fires per cooldown period. When RandomDecision is set, no weapon fires here.
            foreach(var weapon in _agent.Castle.Weapons) {
                if(weapon != null && weapon.ReadyToFire() && !_agent.AgentProfile.RandomDecision) {
                    _weaponPriorities.Clear();

                    // For the weapon we get the enemy weaponTargetPriorities
                    WeaponPriorityData interception = weapon.TowerTop.RoomData.GetWeaponPriorityData(WeaponTarget.Interception);
                    WeaponPriorityData throne       = weapon.TowerTop.RoomData.GetWeaponPriorityData(WeaponTarget.King);
                    WeaponPriorityData soldier      = weapon.TowerTop.RoomData.GetWeaponPriorityData(WeaponTarget.Troops);
                    WeaponPriorityData weaponPriority = weapon.TowerTop.RoomData.GetWeaponPriorityData(WeaponTarget.Weapons);

                    // Order list based on weaponTarget. 
                    if(weapon.WeaponType == TowerTopArmStatus.Ballista) {
                        // Ballista has no interception 
                        if(soldier != null && soldier.WeaponTargetPriority > WeaponTargetPriority.Ignore)
                            _weaponPriorities.Add(((int)soldier.WeaponTargetPriority, FindTroopTarget));   // loss order

                        if(weaponPriority != null && weaponPriority.WeaponTargetPriority > WeaponTargetPriority.Ignore)
                            _weaponPriorities.Add(((int)weaponPriority.WeaponTargetPriority, FindWeaponTarget));   // same start order
                    } else {
                        if(weaponPriority != null && weaponPriority.WeaponTargetPriority > WeaponTargetPriority.Ignore)
                            _weaponPriorities.Add(((int)weaponPriority.WeaponTargetPriority, FindWeaponTarget));   // same start order

                        if(soldier != null && soldier.WeaponTargetPriority > WeaponTargetPriority.Ignore)
                            _weaponPriorities.Add(((int)soldier.WeaponTargetPriority, FindTroopTarget));   // loss order
                    }

                    if(throne != null && throne.WeaponTargetPriority > WeaponTargetPriority.Ignore)
                        _weaponPriorities.Add(((int)throne.WeaponTargetPriority, FindThroneTarget));   // last order

                    if(interception != null && interception.WeaponTargetPriority > WeaponTargetPriority.Ignore && _agent.AgentProfile.BlockingShots)
                        _weaponPriorities.Add(((int)interception.WeaponTargetPriority, FindInterceptTarget));   // self destruct order

                    // Highest value first
                    _weaponPriorities.Sort((a, b) => {
                        if(a.priority - b.priority > 0)
                            return -1;
                        else if(a.priority == b.priority)
                            return 0;
                        else
                            return 1;
                    });

                    // Fire the best target
                    bool doShoot = false;
                    foreach(var method in _weaponPriorities) {
                        var target = method.method.Invoke(weapon);
                        if(target != null) {

                            // Node: You can only hit ballista and cannon horizontally, if the angle is too vertical the cannonball/ballistabolt hits the ceiling and wont reach the target.
                            // That is why we do a check if pointing into enemy castle wouldn't suffice
                            bool vertical = false;
                            if(weapon is Cannon || weapon is Ballista) {
                                Vector3 vectorToPointInCastle = weapon.transform.position;
                                // This is the agent's own castle, and its first attacking trooper
                                // gives the reference direction.
                                Castle enemyCastle = _agent.Castle;
                                Vector3 launchDirection = (target.transform.position - weapon.transform.position).normalized;
                                if(enemyCastle) {
                                    var weapons = enemyCastle.Weapons;
                                    var firstAttacker = enemyCastle.AttackingTrooper.FirstOrDefault();
                                    // Check dot product of the direction to the point and the attacking troop.
                                    // When its more vertical we dont shoot
                                    if(firstAttacker != null) {
                                        // Check for footmen
                                        Vector3 vectorToTroop = firstAttacker.transform.position - vectorToPointInCastle;
                                        vectorToTroop.Normalize();
                                        // Vector2.Dot drops the z components of both directions.
                                        float dot = Vector2.Dot(launchDirection, vectorToTroop);   // 1=parallel, 0 = right angle, -1 = inversely paralell
                                        // acos(0.95) is about 18 degrees and acos(0.99) about 8
                                        // degrees, so a cannon refuses a wider cone around the
                                        // troop direction than a ballista.
                                        float dotGoodEnough = weapon is Cannon ? 0.95f : 0.99f;
                                        vertical = dot >= dotGoodEnough;
                                        // This break leaves the priority loop with doShoot still
                                        // false, so the lower priorities are not tried and the
                                        // weapon falls back to the throne.
                                        if(vertical)
                                            break;
                                    }
                                }
                            }
                            if(!vertical) {
                                doShoot = true;
                                if(DebugDraw)
                                    Debug.DrawLine(weapon.ProjectileLaunchPoint.position, target.transform.position, Color.magenta, 2);

                                FireWeapon(_agent.Castle, weapon, target.transform.position);
                                break;
                            }
                        }
                    }
                    if(doShoot)
                        break;
                    else {
                        // Fallback
                        var target = FindThroneTarget(weapon);
                        // The throne target is used whenever nothing above was fired, whatever the
                        // configured priorities are.
                        FireWeapon(_agent.Castle, weapon, target.transform.position);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the weapon shooting in optimal situation
        /// </summary>
        GameObject FindWeaponTarget(TowerWeaponBase weapon)
        {
            // Order list by threat
            _weaponTargets.Sort((a, b) => {
                if(a.threat - b.threat > 0)
                    return -1;
                else if(a.threat == b.threat)
                    return 0;
                else
                    return 1;
            });

            foreach(var target in _weaponTargets) {
                foreach(TowerWeaponBase enemyWeapon in target.targets) {
                    if(enemyWeapon.IsAlive && enemyWeapon.gameObject.activeInHierarchy && !_agent.AgentProfile.RandomDecision) {
                        // Catapult & trebuchet always have a line of sight
                        if(weapon.WeaponType != TowerTopArmStatus.Ballista && weapon.WeaponType != TowerTopArmStatus.Cannon || TestLineOfSight(weapon.ProjectileLaunchPoint, enemyWeapon.CenterTargetPoint.transform, _wallHitLayer)) {
                            return enemyWeapon.CenterTargetPoint.gameObject;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a footman target with closest distance to enemy troop
        /// </summary>
        GameObject FindTroopTarget(TowerWeaponBase weapon)
        {
            // Create max first, because its more intuitive
            float ownCastleTroopsMaxDistanceToKing = 0;
            // Get Furthest away troop position as reference
            if(_agent.Castle.AttackingTrooper.Count > 0) {
                // Reference distance is the farthest own attacking trooper from our own throne; it
                // stays 0 without troopers.
                ownCastleTroopsMaxDistanceToKing = _agent.Castle.AttackingTrooper.Max(footman => Vector3.Distance(footman.transform.position, _agent.Castle.ThroneRoom.transform.position));
            }

            // Loss threshold, to always allow interception of other targets if we are "close"
            // That way this method doesnt get overriden all time.
            float closestMatchingDistance = 0;
            bool _closestTroopLoS = true;

            GameObject bestTarget = null;
            float minDistance = Mathf.Infinity;
            foreach(var troop in _agent.EnemyCastle.AttackingTrooper) {
                // Ignore troops currently fighting
                if(troop.UnitState != UnitState.Fighting) {
                    // Measured from our castle's room that is closest to the enemy castle, not
                    // from the weapon.
                    float distance = Vector3.Distance(troop.transform.position, _agent.Castle.GetPositionOfClosestRoomToEnemyCastle());

                    // Troop is close enough but not too close!
                    var a = distance > _troopInterceptFarThreshold;
                    var b = distance < GetTroopInterceptNearThresholdByWeaponType(weapon.WeaponType);
                    // Accepts only troops with near <= distance <= far; both ends are inclusive.
                    if(!a && !b) {
                        if(DebugDraw)
                            Debug.DrawLine(weapon.ProjectileLaunchPoint.position, troop.transform.position, Color.white, 1.5f);

                        // Not too close to our own soldiers
                        if(Mathf.Abs(distance - ownCastleTroopsMaxDistanceToKing) < _troopInterceptNearOwnTroopsThreshold) {
                            // Ignore if we are too close to own castle!
                        } else {
                            if(DebugDraw)
                                Debug.DrawLine(weapon.ProjectileLaunchPoint.position, troop.transform.position, Color.green, 1.5f);

                            if(!_agent.AgentProfile.RandomDecision) {
                                // Interception cant target weapon flying arcs, instead we head to the closest trooper!
                                if(weapon.WeaponType == TowerTopArmStatus.Ballista || weapon.WeaponType == TowerTopArmStatus.Cannon) {
                                    // Ensure not through walls
                                    bool lineOfSight = TestLineOfSight(weapon.ProjectileLaunchPoint, troop.transform, _wallHitLayer);
                                    if(!lineOfSight) {
                                        if(DebugDraw)
                                            Debug.DrawLine(weapon.ProjectileLaunchPoint.position, troop.transform.position, Color.red, 1.5f);

                                        continue;
                                    }
                                } else if(weapon.WeaponType == TowerTopArmStatus.Catapult || weapon.WeaponType == TowerTopArmStatus.Trebutchet) {
                                    // Update LoS only if position is not too close
                                    if(Mathf.Abs(closestMatchingDistance - distance) > 10f) {
                                        closestMatchingDistance = distance;
                                        // Ensure not through walls
                                        _closestTroopLoS = TestIndirectLineOfSight(_agent.Castle, weapon.ProjectileLaunchPoint, troop.transform, _wallHitLayer, weapon);
                                    }
                                    // If even our best result so far has no LoS we check no further, else we keep it, because its better anyways (closer to fortress).
                                    if(!_closestTroopLoS)
                                        continue;
                                }

                                // Of all troops that pass, the one closest to our castle wins.
                                if(distance < minDistance) {
                                    minDistance = distance;
                                    bestTarget = troop.gameObject;
                                }
                            }
                        }
                    }
                }
            }
            return bestTarget;
        }

        /// <summary>
        /// Picks the throne
        /// </summary>
        GameObject FindThroneTarget(TowerWeaponBase weapon)
        {
            return _agent.EnemyCastle.ThroneRoom.gameObject;
        }

        /// <summary>
        /// Gets the near distance threshold for troop interception by weapon type
        /// </summary>
        float GetTroopInterceptNearThresholdByWeaponType(TowerTopArmStatus weaponType)
        {
            switch(weaponType) {
                case TowerTopArmStatus.Catapult: return _troopInterceptNearThresholdForCatapult;
                case TowerTopArmStatus.Trebutchet: return _troopInterceptNearThresholdForTrebutchet;
                case TowerTopArmStatus.Ballista: return _troopInterceptNearThresholdForBallista;
                case TowerTopArmStatus.Cannon: return _troopInterceptNearThresholdForCannon;
                // Unknown types get no near limit.
                default: return 0;
            }
        }

        /// <summary>
        /// Picks the first projectile in range, ordered by threat.
        /// </summary>
        GameObject FindInterceptTarget(TowerWeaponBase weapon)
        {
            // Order list by threat
            _interceptTargets.Sort((a, b) => {
                if(a.threat - b.threat > 0f)
                    return -1;
                else if(a.threat == b.threat)
                    return 0;
                else
                    return 1;
            });

            foreach(var target in _interceptTargets) {
                foreach(Projectile item in target.targets) {
                    float distance = Vector3.Distance(weapon.transform.position, item.transform.position);

                    // Keeps projectiles with near <= distance <= far.
                    if(!(distance < _projectileInterceptNearThreshold) && !(distance > _projectileInterceptFarThreshold)) {
                        // Ignore projectiles behind our weapon
                        var directionToTarget = (item.transform.position - weapon.transform.position).normalized;
                        // Dot below 0.2 means more than about 78 degrees away from the weapon's
                        // right axis, and such projectiles are skipped.
                        var dot = Vector3.Dot(directionToTarget, weapon.transform.right);
                        // < 0 would be perfectly behind us
                        if(dot < 0.2f)
                            continue;
                        // With RandomDecision set, nothing is returned here and the method ends
                        // with null.
                        if(!_agent.AgentProfile.RandomDecision)
                            // always use first target we find!
                            return item.gameObject;
                    }
                }
            }
            return null;
        }

        bool TestLineOfSight(Transform source, Transform target, LayerMask obstacleLayerMask)
        {
            // The distance we ignore at the start and end to not collider with object
            float objectReach = 5;
            // The ray skips 5 units at each end. Example: 30 units apart gives a ray from 5 to 25
            // with length 20.
            float distance = Vector2.Distance(source.position, target.position) - objectReach * 2;
            Vector3 dir = (target.position - source.position).normalized;
            RaycastHit2D hit = Physics2D.Raycast(source.position + dir * objectReach, dir, distance, obstacleLayerMask);

            if(DebugDraw)
                Debug.DrawRay(source.position, dir * distance, Color.yellow, 0.5f);

            // Any collider on the mask along the ray blocks the line of sight.
            return hit.collider == null;
        }

        bool TestIndirectLineOfSight(Castle castle, Transform source, Transform target, LayerMask obstacleLayerMask, TowerWeaponBase weapon)
        {
            // addError false only removes the competence error; the random launch deviance inside
            // is still drawn, so this test trajectory can differ from the shot that is later
            // fired.
            var (power, angle) = GetWeaponFiringParameters(castle, weapon, target.position, false);

            // Calculate initial velocity vector from firing parameters
            Vector2 v0;
            // The x scale is applied twice: with localScale.x = 1 this is (cos, sin), and with -1
            // it becomes (cos, -sin).
            v0 = new Vector2(Mathf.Cos(angle) * _agent.Castle.transform.localScale.x, Mathf.Sin(angle)) * _agent.Castle.transform.localScale.x;


            // Calculate gravity
            Vector3 gravity = Physics2D.gravity * weapon.WeaponItemData.AmmoGravity;

            Vector2 initialVelocity = v0 * power;

            Vector3 currentStartPos = source.position;
            foreach(var nextPos in AIUtility.GetTrajectory(
                source.position,
                gravity,
                initialVelocity,
                0,
                2,
                0.25f
            )) {
                // DEBUG Draw parable
                if(DebugDraw)
                    Debug.DrawLine(currentStartPos, nextPos, Color.white, 1);

                float distance = Vector2.Distance(currentStartPos, nextPos);
                Vector3 direction = (nextPos - currentStartPos).normalized;

                // Each trajectory segment is raycast in turn, and the first hit counts as blocked.
                RaycastHit2D hit = Physics2D.Raycast(currentStartPos, direction, distance, obstacleLayerMask);
                if(hit.collider != null) {
                    if(DebugDraw)
                        Debug.DrawRay(currentStartPos, direction * distance, Color.yellow, 0.5f);
                    return false;
                }
                currentStartPos = nextPos;
            }
            return true;
        }

        public void FireWeapon(Castle castle, TowerWeaponBase weapon, Vector2 targetPosition, bool addError = true)
        {
            // Get parameters
            var (power, angle) = GetWeaponFiringParameters(castle, weapon, targetPosition, addError);

            // Decide shooting logic
            switch(weapon.WeaponType) {
                case TowerTopArmStatus.Ballista:
                case TowerTopArmStatus.Cannon:
                    // Calculate initial velocity vector from firing parameters
                    Vector2 v0 = new Vector2(Mathf.Cos(angle) * _agent.Castle.transform.localScale.x, Mathf.Sin(angle)) * _agent.Castle.transform.localScale.x;
                    weapon.LaunchAngle.right = v0;
                    break;
                case TowerTopArmStatus.Catapult:
                case TowerTopArmStatus.Trebutchet:
                    // Catapult and trebuchet keep a fixed launch power of 1; the strength of the
                    // throw is carried by the power passed to Shoot.
                    weapon.LaunchPower = 1;
                    weapon.LaunchAngle.right = new Vector2(Mathf.Cos(angle) * _agent.Castle.transform.localScale.x, Mathf.Sin(angle)) * _agent.Castle.transform.localScale.x;
                    break;
                default:
                    break;
            }
            // Set before Shoot so the castle knows which weapon is firing.
            _agent.Castle.CurrentWeapon = weapon;
            weapon.Shoot(power);
        }

        /// <summary>
        /// Gets the power & angle the weapon should shot at the target at, in order to hit it
        /// </summary>
        public System.ValueTuple<float, float> GetWeaponFiringParameters(Castle castle, TowerWeaponBase weapon, Vector2 targetPosition, bool addError = true)
        {
            Vector3 source = weapon.ProjectileLaunchPoint.position;

            // Calculate gravity
            float gravity = Physics2D.gravity.y * weapon.WeaponItemData.AmmoGravity;
            float projectileStartSpeed = weapon.WeaponItemData.GetProjectileStartSpeed(weapon.TowerTop.RoomData.Upgrades);

            // Calculate incompetenceFactor 0.0 -> 1.0
            float incompetenceFactor = 1 - _agent.AgentProfile.SiegeCrewCompetence / 100.0f;

            // Simulate random error
            float error = 0;
            switch(weapon.WeaponType) {
                case TowerTopArmStatus.Ballista:
                    // For ballista and cannon the error is an angle in radians added to the aim;
                    // for catapult and trebuchet it is a fraction taken off the power.
                    error = AIConfig.WeaponErrorBallistaDegrees * Mathf.Deg2Rad;
                    break;
                case TowerTopArmStatus.Cannon:
                    error = AIConfig.WeaponErrorCannonDegrees * Mathf.Deg2Rad;
                    break;
                case TowerTopArmStatus.Catapult:
                    error = AIConfig.WeaponErrorCatapultFirepower;
                    break;
                case TowerTopArmStatus.Trebutchet:
                    error = AIConfig.WeaponErrorTrebuchetFirepower;
                    break;
                default:
                    break;
            }
            error *= incompetenceFactor;
            // With u in [-0.5, 0.5] this factor lies in [0, 1]: u = 0 gives 0, u = ±0.25 gives
            // about 0.29, u = ±0.5 gives 1. The error is therefore never negative and is largest
            // at the edges of the range.
            error *= 1 - Mathf.Cos(UnityEngine.Random.Range(-.5f, .5f) * Mathf.PI);

            if(!addError)
                error = 0;

            float mass = weapon.WeaponItemData.GetAmmoMass(weapon.TowerTop.RoomData.Upgrades);
            // Wind acceleration: F [kN] = m(projectile) [Kg] * a
            float xA = (float)BattleManagerBase.Instance.WindPower / mass;

            switch(weapon.WeaponType) {
                case TowerTopArmStatus.Ballista:
                case TowerTopArmStatus.Cannon: {
                        // Error in both the targetChoise position and weapon power
                        var deviance = weapon.WeaponItemData.LaunchPowerDeviance;
                        // The factor is uniform in [1 - deviance, 1 + deviance].
                        var projectilePowerFactor = 1 + UnityEngine.Random.Range(-deviance, deviance);
                        float _power = projectilePowerFactor * weapon.LaunchPower / mass;
                        float _angle = AIUtility.GetTargetingAngle(source, targetPosition, _power, gravity);
                        if(_agent.AgentProfile.CalculateWind) {
                            // Do adjust for wind
                            float x = Mathf.Abs(source.x - targetPosition.x) / (Mathf.Cos(_angle) * _power);
                            Vector2 tp2 = targetPosition - Vector2.right * xA * 0.5f * x * x;
                            _angle = AIUtility.GetTargetingAngle(source, tp2, _power, gravity);
                        }
                        _angle += error;
                        // This returns the deviance factor, not the speed; FireWeapon passes it to
                        // Shoot as the power.
                        return (projectilePowerFactor, _angle);
                    }
                case TowerTopArmStatus.Catapult:
                case TowerTopArmStatus.Trebutchet: {
                        // Error in both the targetChoise position and wurfarm angle
                        // The catapult has a error distribution for its throwing arm which is changed based on its fitness level within the tower!
                        var angleDeviance = weapon.WeaponItemData.LaunchAngleDeviance;
                        // Since the weapon is turned, always use the angle object local x axis for calculation, then add the 
                        // random error to it
                        var originalAngle = Vector3.Project(weapon.LaunchAngle.transform.right, Vector3.right).normalized;
                        // The projection points along ±x on the arm's own side, so this unsigned
                        // angle is always between 0 and 90 degrees.
                        float _angle = Mathf.Deg2Rad * Vector3.Angle(originalAngle, weapon.LaunchAngle.transform.right);
                        _angle += UnityEngine.Random.Range(-angleDeviance, angleDeviance) * Mathf.Deg2Rad;
                        // Retrieve power
                        float power = AIUtility.GetTargetingPower(source, targetPosition, _angle, gravity);

                        if(_agent.AgentProfile.CalculateWind) {
                            // Getting x position
                            float x = Mathf.Abs(source.x - targetPosition.x) / (Mathf.Cos(_angle) * power);
                            Vector2 tp2 = targetPosition - Vector2.right * xA * 0.5f * x * x;
                            power = AIUtility.GetTargetingPower(source, tp2, _angle, gravity);
                        }

                        // A full error of 1 reduces power to zero. Multiplying by mass mirrors the
                        // division by mass in the ballista and cannon branch.
                        power *= (1f - error) * mass;

                        // Limit to 1.5x the projectile start speed
                        power = Mathf.Min(power, projectileStartSpeed * 1.5f);
                        return (power, _angle);
                    }
                default:
                    Debug.LogError("Firing unknown weapon");
                    // Unknown weapon types return zero power and angle.
                    return (0, 0);
            }
        }

        private delegate GameObject FindTargetRoutine(TowerWeaponBase weapon);
    }
}
