/*
 * Archer troop tuning: the inherited troop stats plus arrow damage multipliers against troops and
 * the throne, competence, aiming error, and projectile physics and launch values.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ArcherData : BaseTroopData
    {
        public float ArrowDamageMultiplierAgainstTroops;

        public float ArrowDamageMultiplierAgainstThrone;

        [Range(1f, 100f)]
        public float Competence;

        /// <summary>
        /// Range limits the inspector value to 0–45 degrees.
        /// </summary>
        [Tooltip("At SiegeCrewCompetence = 0, maximum error of Archer weapons in degrees")]
        [Range(0f, 45f)]
        public float AimingErrorDegrees;

        public float AmmoGravity;

        public float AmmoMass;

        public float AmmoImpactDamageMultiplier;

        public float AmmoLinearDrag;

        public float AmmoAngularDrag;

        public float ProjectileStartSpeed;

        public float LaunchPowerDeviance;
    }
}
