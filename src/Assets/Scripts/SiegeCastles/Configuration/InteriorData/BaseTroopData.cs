/*
 * Common stats that troop types share: movement, hit points, tier, rigidbody mass, gravity and
 * drag, attack and siege power, and ranged block.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class BaseTroopData : ScriptableObject
    {
        public float MovementSpeed;
        public float UnitHP;
        public int Tier;

        public float UnitMass;
        public float UnitGravityScale;

        public float UnitDrag;
        public float UnitAngularDrag;

        public float UnitAttackPower;
        public float UnitSiegePower;

        public float RangedBlock;
    }
}
