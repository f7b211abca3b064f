/*
 * Tuning for the black hole interior: cooldown, grow, shrink and active timing, size, inner and
 * outer gravity radii with their strengths and distance multipliers, a fraction applied to walls,
 * and a tint.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class BlackHoleItemData : InteriorItemData
    {
        [Tooltip("Cooldowntime in seconds")]
        public float CooldownTime;

        [Tooltip("Growth speed, unit 1/s. 1f = 1 second, 0.5f = 2 seconds, 2f = 0.5 seconds etc")]
        public float GrowthTime;
        public float ShrinkTime;

        public float ActiveTime;

        public float Size;

        public float GravitationInnerRadius;
        public float GravitationOuterRadius;
        public float GravitationStrength;
        public float GravitationDistanceMultiplier;
        public float OuterGravitationStrength;
        public float OuterGravitationDistanceMultiplier;
        /// <summary>
        /// Range keeps the inspector value a fraction from 0 to 1; for example, 0.25 is a quarter.
        /// </summary>
        [Range(0f, 1f)]
        public float WallsGravitationMagnitudePercent;

        public Color ColorTint;
    }
}
