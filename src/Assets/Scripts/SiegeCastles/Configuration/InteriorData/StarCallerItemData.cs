/*
 * Star caller interior tuning: cooldown, delays before and after launch, projectile count, mass
 * and scale, falling direction, speed, angle, offset and spread, plus an optional damage override.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class StarCallerItemData : InteriorItemData
    {
        [Tooltip("Cooldowntime in seconds")]
        public float CooldownTime;

        [Tooltip("End delay time before launch in seconds")]
        public float EndDelayTimeBeforeLaunch;

        [Tooltip("End delay time after launch in seconds")]
        public float EndDelayTimeAfterLaunch;

        public int NumberOfProjectiles;
        public float ProjectileMass;
        public float ProjectileScale;

        public AsteroidRainDirection FallingDirection;
        public float FallingSpeed;

        public float FallingAngle;
        public float FallingHorizontalOffset;

        /// <summary>
        /// Per the tooltip, 0 means damage is calculated automatically instead of taken from this
        /// field.
        /// </summary>
        [Tooltip("Override the amount of projectile damage. Leave this to 0 to use automatically calculated damage")]
        public float Damage;

        public float HorizontalSpread;
    }
}
