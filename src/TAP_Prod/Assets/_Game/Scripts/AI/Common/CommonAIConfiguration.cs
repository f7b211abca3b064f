/*
 * Asset, creatable from the Assets menu, that holds shared AI tuning values. The arcane shield and
 * garrison modules read these fields through the configuration preset each time they need one, so
 * inspector edits reach running modules immediately.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class CommonAIConfiguration : ScriptableObject
    {
        [Header("Weapons")]
        public LayerMask WallHitMask;

        [Tooltip("Target enemy projectile if it's farther than this distance from the intercepting weapon")]
        public float ProjectileInterceptNearThreshold;
        [Tooltip("Target enemy projectile if it's closer than this distance from the intercepting weapon")]
        public float ProjectileInterceptFarThreshold;
        [Tooltip("Target enemy troop if it's farther than this distance from our closest room to enemy")]
        public float TroopInterceptNearThresholdCatapult;
        [Tooltip("Target enemy troop if it's farther than this distance from our closest room to enemy")]
        public float TroopInterceptNearThresholdTrebutchet;
        [Tooltip("Target enemy troop if it's farther than this distance from our closest room to enemy")]
        public float TroopInterceptNearThresholdBallista;
        [Tooltip("Target enemy troop if it's farther than this distance from our closest room to enemy")]
        public float TroopInterceptNearThresholdCannon;
        [Tooltip("Target enemy troop if it's closer than this distance from our throneroom")]
        public float TroopInterceptFarThreshold;
        [Tooltip("Target enemy troop if it's further than this distance from own troops")]
        public float TroopInterceptNearOwnTroopsThreshold;

        /// <summary>
        /// The Range attributes bound only the inspector slider; values set from code are not
        /// clamped.
        /// </summary>
        [Tooltip("At SiegeCrewCompetence = 0, maximum error of Ballista in degrees")]
        [Range(0.0f, 45.0f)]
        public float WeaponErrorBallistaDegrees;
        [Tooltip("At SiegeCrewCompetence = 0, maximum error of Cannon in degrees")]
        [Range(0.0f, 45.0f)]
        public float WeaponErrorCannonDegrees;
        [Tooltip("At SiegeCrewCompetence = 0, maximum error of Catapult in firepower scaling")]
        [Range(0.0f, 0.5f)]
        public float WeaponErrorCatapultFirepower;
        [Tooltip("At SiegeCrewCompetence = 0, maximum error of Trebuchet in firepower scaling")]
        [Range(0.0f, 0.5f)]
        public float WeaponErrorTrebuchetFirepower;

        [Header("Arcane Shields")]
        [Tooltip("How long it takes to consider a 'reacted-to' projectile as a new potential threat that should be blocked with another shield")]
        public float ArcaneShieldReactedProjectileWaitTime;
        [Tooltip("How long it takes to consider a hostile projectile after firing as a potential threat (for both own and enemy's projectiles) that should be blocked with another shield")]
        public float ArcaneShieldActiveHostileProjectileWaitTime;
        [Tooltip("How long it takes to consider a friendly projectile after firing as a potential threat (for both own and enemy's projectiles) that should be blocked with another shield")]
        public float ArcaneShieldActiveFriendlyProjectileWaitTime;
        [Tooltip("Projectiles with velocity under this threshold are not considered threats")]
        public float ArcaneShieldProjectileTooSlowThreshold;
        [Tooltip("How often threatening projectiles have their trajectory updated")]
        public float ArcaneShieldProjectileTrajectoryUpdateFrequency;
        [Tooltip("How far trajectories are predicted into the future [seconds]")]
        public float ArcaneShieldProjectileTrajectoryPredictionLengthSeconds;
        [Tooltip("How often the trajectory prediction calculates a new position in the simulation (e.g. every 100ms for 1s total estimation = 10 segments in trajectory line) [seconds]")]
        public float ArcaneShieldProjectileTrajectoryPredictionTimeStepSeconds;
        [Tooltip("How far trajectory prediction goes at most (world space)")]
        public float ArcaneShieldProjectileTrajectoryPredictionDistanceMax;

        [Header("Garrisons")]
        [Tooltip("Minimum time in seconds between spawning troops")]
        public float GarrisonDeployMinimumInterval;
        [Tooltip("Time in seconds after match start when we should force-send MOST aggressive troops (scales with Garrison Orders)")]
        public float GarrisonDeployMatchTimerForceVeryAggressive;
        [Tooltip("Time in seconds after match start when we should force-send ANY troops (scales with Garrison Orders)")]
        public float GarrisonDeployMatchTimerForceVeryDefensive;
    }
}
