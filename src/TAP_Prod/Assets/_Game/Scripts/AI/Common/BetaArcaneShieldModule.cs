/*
 * Each call decides whether to fire one of the agent's arcane shields at incoming projectiles. New
 * projectiles from both castles' flying lists are registered in a dictionary keyed by instance ID.
 * Each one is then filtered out if it was already reacted to, is gone, is not in flight, is still
 * within its grace period, is too slow, or is moving away from our throne room. Survivors have
 * their trajectory predicted at a throttled rate, and each predicted point inside an intact, ready
 * shield's MaxSize raises that shield's score. The top-scoring shield is used, and its projectiles
 * are ignored until the reacted wait time elapses.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.AI.Beta;
using UnityUtilities;
using System.Linq;

namespace SiegeCastles
{
    public class BetaArcaneShieldModule : BetaModuleBase
    {
        /// <summary>
        /// Per-projectile state that persists across calls. ReactedTime grows only while ReactedTo
        /// is set, ActiveTime grows only while the projectile is in flight and being considered,
        /// and TrajectoryCheckTime throttles how often its path is predicted.
        /// </summary>
        private class TrackedProjectile
        {
            public float ReactedTime;
            public float ActiveTime;
            public float TrajectoryCheckTime;

            public Projectile Projectile;
            
            public bool ReactedTo;
            public bool Friendly;

            /// <summary>
            /// The projectile's Unity instance ID, used directly as the dictionary key; Equals is
            /// not overridden, so equality stays by reference.
            /// </summary>
            public override int GetHashCode()
            {
                return Projectile.GetInstanceID();
            }
        }

        /// <summary>
        /// ActivationScore and ActivatedProjectiles are cleared and rebuilt on every
        /// HandleArcaneShields call; Size is set to MaxSize and is read only by the debug circle.
        /// </summary>
        private class TrackedArcaneShield
        {
            public ArcaneBubble Shield;
            public float ActivationScore;
            public float Size;
            public List<TrackedProjectile> ActivatedProjectiles;
        }

        /// <summary>
        /// These read the shared configuration preset on every access, so preset edits take effect
        /// on the next call without rebuilding the module.
        /// </summary>
        private float _arcaneShieldReactedProjectileWaitTime { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldReactedProjectileWaitTime; } }
        private float _arcaneShieldActiveHostileProjectileWaitTime { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldActiveHostileProjectileWaitTime; } }
        private float _arcaneShieldActiveFriendlyProjectileWaitTime { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldActiveFriendlyProjectileWaitTime; } }
        private float _arcaneShieldProjectileTooSlowThreshold { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldProjectileTooSlowThreshold; } }
        private float _arcaneShieldProjectileTrajectoryUpdateFrequency { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldProjectileTrajectoryUpdateFrequency; } }
        private float _arcaneShieldProjectileTrajectoryPredictionLengthSeconds { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldProjectileTrajectoryPredictionLengthSeconds; } }

        private float _arcaneShieldProjectileTrajectoryPredictionTimeStepSeconds { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldProjectileTrajectoryPredictionTimeStepSeconds; } }
        private float _arcaneShieldProjectileTrajectoryPredictionDistanceMax { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.ArcaneShieldProjectileTrajectoryPredictionDistanceMax; } }

        /// <summary>
        /// Projectile instance ID to tracking state; entries whose projectile object is gone are
        /// skipped by the validity check in the scoring loop.
        /// </summary>
        private Dictionary<int, TrackedProjectile> _arcaneShieldTrackedProjectiles = new Dictionary<int, TrackedProjectile>();

        /// <summary>
        /// Ten lists, our castle's five weapon types then the enemy's five, scanned on each call
        /// for projectiles not yet tracked.
        /// </summary>
        private List<List<Projectile>> _allProjectiles = new List<List<Projectile>>();

        /// <summary>
        /// Reused so a key can be computed through TrackedProjectile.GetHashCode without allocating
        /// a new object per projectile per call.
        /// </summary>
        private TrackedProjectile _dummyTrackedProjectile = new TrackedProjectile();

        public BetaArcaneShieldModule(AIPlayerAgentBeta agent)
        {
            _agent = agent;

            // Shields are fixed at construction, so interiors added later are never tracked; each
            // ArcaneShield interior must be an ArcaneBubble or ToList throws on the cast.
            _arcaneShields = _agent.Castle.Interiors.Where(interior => { return interior.InteriorType == RoomInterior.ArcaneShield; }).Select(interior => { return new TrackedArcaneShield { Shield = (ArcaneBubble)interior, ActivationScore = 0f, ActivatedProjectiles = new List<TrackedProjectile>() }; }).ToList();

            // Both castles' projectiles are collected; Friendly tells them apart, and the
            // direction test later drops any heading away from our throne room.
            _allProjectiles.Add(_agent.Castle.FlyingBallistaProjectiles);
            _allProjectiles.Add(_agent.Castle.FlyingCatapultProjectiles);
            _allProjectiles.Add(_agent.Castle.FlyingCannonProjectiles);
            _allProjectiles.Add(_agent.Castle.FlyingTrebuchetProjectiles);
            _allProjectiles.Add(_agent.Castle.FlyingStarCallerProjectiles);
            _allProjectiles.Add(_agent.EnemyCastle.FlyingBallistaProjectiles);
            _allProjectiles.Add(_agent.EnemyCastle.FlyingCatapultProjectiles);
            _allProjectiles.Add(_agent.EnemyCastle.FlyingCannonProjectiles);
            _allProjectiles.Add(_agent.EnemyCastle.FlyingTrebuchetProjectiles);
            _allProjectiles.Add(_agent.EnemyCastle.FlyingStarCallerProjectiles);
        }

        /// <summary>
        /// Its inline empty list is replaced by the constructor, which runs after field
        /// initializers.
        /// </summary>
        private List<TrackedArcaneShield> _arcaneShields = new List<TrackedArcaneShield>();

        public void HandleArcaneShields(float dt)
        {
            // With no shields at all, nothing is tracked or updated.
            if (_arcaneShields.Count == 0)
            {
                return;
            }

            // If every shield is destroyed the call returns before any timer advances, so reacted
            // cooldowns freeze until a shield exists again.
            int activeShields = 0;
            foreach (TrackedArcaneShield arcaneShield in _arcaneShields)
            {
                activeShields += arcaneShield.Shield.Destroyed ? 0 : 1;
            }
            if (activeShields == 0)
            {
                return;
            }

            // Cooldown for reacted projectiles. With a wait of 2 and dt 0.5, ReactedTime goes 0.5,
            // 1.0, 1.5, 2.0 and then 2.5, which exceeds 2 under the strict test; on that fifth
            // call the projectile becomes eligible again.
            foreach (var kv in _arcaneShieldTrackedProjectiles)
            {
                if (kv.Value.ReactedTo)
                {
                    kv.Value.ReactedTime += dt;
                }
                if (kv.Value.ReactedTime > _arcaneShieldReactedProjectileWaitTime)
                {
                    kv.Value.ReactedTime = 0.0f;
                    kv.Value.ReactedTo = false;
                }
            }

            foreach (List<Projectile> list in _allProjectiles)
            {
                foreach (Projectile projectile in list)
                {
                    _dummyTrackedProjectile.Projectile = projectile;
                    if (!_arcaneShieldTrackedProjectiles.ContainsKey(_dummyTrackedProjectile.GetHashCode()))
                    {
                        // Friendly is fixed once, when the projectile is first seen, by comparing
                        // its castle with ours.
                        _arcaneShieldTrackedProjectiles.Add(_dummyTrackedProjectile.GetHashCode(), new TrackedProjectile { Projectile = projectile, Friendly = projectile.Castle == _agent.Castle });
                    }
                }
            }

            // Scores reset every call, so a shield can only be chosen from trajectory checks made
            // during this call.
            foreach (TrackedArcaneShield arcaneShield in _arcaneShields)
            {
                arcaneShield.ActivationScore = 0.0f;
                arcaneShield.Size = arcaneShield.Shield.MaxSize;
                arcaneShield.ActivatedProjectiles.Clear();
            }

            foreach (var kv in _arcaneShieldTrackedProjectiles)
            {
                TrackedProjectile trackedProjectile = kv.Value;
                if (trackedProjectile.ReactedTo)
                {
                    continue;
                }

                // Unity's overloaded == makes the null test also true for a destroyed projectile
                // component.
                if (trackedProjectile.Projectile == null || trackedProjectile.Projectile.gameObject.IsDestroyed() || trackedProjectile.Projectile.RB2D == null)
                {
                    continue;
                }
                if (!trackedProjectile.Projectile.ActiveInFlight)
                {
                    continue;
                }

                trackedProjectile.ActiveTime += dt;

                // The grace period after firing differs for friendly and hostile shots, and it is
                // bypassed once the projectile has hit a shield.
                if (!trackedProjectile.Projectile.HasHitShield)
                {
                    if (trackedProjectile.Friendly && trackedProjectile.ActiveTime < _arcaneShieldActiveFriendlyProjectileWaitTime)
                    {
                        continue;
                    }
                    if (!trackedProjectile.Friendly && trackedProjectile.ActiveTime < _arcaneShieldActiveHostileProjectileWaitTime)
                    {
                        continue;
                    }
                }

                if (trackedProjectile.Projectile.RB2D.velocity.magnitude < _arcaneShieldProjectileTooSlowThreshold)
                {
                    continue;
                }

                // This is the direction from our throne room to the projectile. A positive dot
                // product means the projectile is flying away. For example, a projectile to the
                // right of the throne moving +x gives a dot of 1 and is skipped, while one moving
                // -x gives -1 and is kept.
                Vector3 castle1Direction = (trackedProjectile.Projectile.transform.position - _agent.Castle.ThroneRoom.transform.position).normalized;
                if (Vector3.Dot(trackedProjectile.Projectile.RB2D.velocity.normalized, castle1Direction) > 0.0f)
                {
                    continue;
                }

                if (DebugDraw)
                {
                    Debug.DrawLine(_agent.Castle.ThroneRoom.transform.position, trackedProjectile.Projectile.transform.position, Color.red, dt);
                }

                // Wind is scaled down by ammo mass, so heavier shots drift less. For example,
                // WindPower 4 with AmmoMass 2 gives 2.
                float wind = BattleManagerBase.Instance.WindPower / trackedProjectile.Projectile.AmmoMass;
                trackedProjectile.TrajectoryCheckTime += dt;
                // A projectile only contributes score on the calls where its accumulated time
                // reaches the update interval; on other calls it adds nothing.
                if (trackedProjectile.TrajectoryCheckTime >= _arcaneShieldProjectileTrajectoryUpdateFrequency)
                {
                    trackedProjectile.TrajectoryCheckTime = 0.0f;

                    Vector3 last = trackedProjectile.Projectile.transform.position;
                    // The score counts predicted points rather than projectiles. If four points
                    // fall inside one shield, that shield gains 4 and the projectile is listed
                    // four times in ActivatedProjectiles.
                    foreach (Vector3 current in AIUtility.GetTrajectory(trackedProjectile.Projectile, wind, _arcaneShieldProjectileTrajectoryPredictionLengthSeconds, _arcaneShieldProjectileTrajectoryPredictionTimeStepSeconds, _arcaneShieldProjectileTrajectoryPredictionDistanceMax))
                    {
                        if (DebugDraw)
                        {
                            Debug.DrawLine(last, current, Color.white, 1.0f);
                        }
                        last = current;

                        foreach (TrackedArcaneShield arcaneShield in _arcaneShields)
                        {
                            // MaxSize acts as the shield's radius around its transform position.
                            if (!arcaneShield.Shield.Destroyed && arcaneShield.Shield.ShieldUpOrReadyToUse() && Vector3.Distance(arcaneShield.Shield.transform.position, current) < arcaneShield.Shield.MaxSize)
                            {
                                arcaneShield.ActivationScore += 1.0f;
                                arcaneShield.ActivatedProjectiles.Add(trackedProjectile);
                            }
                        }
                    }
                }
            }

            // The strict comparison keeps the earlier shield in list order on a tie.
            TrackedArcaneShield chosenShield = null;
            foreach (TrackedArcaneShield arcaneShield in _arcaneShields)
            {
                // A shield with no predicted contact is never chosen and gets no debug circle.
                if (arcaneShield.ActivationScore == 0.0f)
                {
                    continue;
                }

                if (chosenShield == null || chosenShield.ActivationScore < arcaneShield.ActivationScore)
                {
                    chosenShield = arcaneShield;
                }

                if (DebugDraw)
                {
                    // Draws the shield radius as a 32-segment circle.
                    Vector3 lastSector = arcaneShield.Shield.transform.position + (Vector3.right * arcaneShield.Size);
                    for (float angle = 0.0f; angle < Mathf.PI * 2.0f; angle += Mathf.PI * 2.0f / 32.0f)
                    {
                        Vector3 sector = arcaneShield.Shield.transform.position + (Quaternion.AngleAxis(Mathf.Rad2Deg * angle, Vector3.forward) * Vector3.right * arcaneShield.Size);
                        Debug.DrawLine(lastSector, sector, Color.green, 1.0f);
                        lastSector = sector;
                    }
                }
            }

            // Only the chosen shield's projectiles are marked as reacted to; those scored only by
            // other shields stay eligible on later calls.
            if (chosenShield != null)
            {
                _agent.UseInteriorAbility(chosenShield.Shield);
                foreach (TrackedProjectile activatedProjectile in chosenShield.ActivatedProjectiles)
                {
                    activatedProjectile.ReactedTo = true;
                }
            }
        }
    }
}
