/*
 * No-clip interior tuning: a cooldown in seconds and a color field named SetRoomAlpha.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class NoClipItemData : InteriorItemData
    {
        [Tooltip("Cooldowntime in seconds")]
        public float CooldownTime;
        public Color SetRoomAlpha;
    }
}
