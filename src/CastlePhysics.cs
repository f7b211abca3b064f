/*
 * Tunable physics values for castles: gravity, room fall damage multiplier and room joint force.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class CastlePhysics : ScriptableObject
    {
        public float Gravity = 1f;

        public float RoomFallDamageMultiplier = 1f;

        public float RoomJointForce = 300;
    }
}
