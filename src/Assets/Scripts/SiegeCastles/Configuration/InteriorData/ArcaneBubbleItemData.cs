/*
 * Tuning asset for the arcane shield interior: cooldown, growth speed, shield duration and size,
 * edge and center colors, and a physics material.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ArcaneBubbleItemData : InteriorItemData
    {

        [Tooltip("Cooldowntime in seconds")]
        public float CooldownTime;

        [Tooltip("Growth speed, unit 1/s. 1f = 1 second, 0.5f = 2 seconds, 2f = 0.5 seconds etc")]
        public float GrowthSpeed;

        public float ShieldTime;

        public float ShieldSize;

        public Color ShieldEdgeColor;

        /// <summary>
        /// ColorUsage(true, true) shows alpha and HDR intensity in the color picker.
        /// </summary>
        [ColorUsageAttribute(true, true)]
        public Color ShieldCenterColor;

        public PhysicsMaterial2D PhysicsMaterial;
    }
}
