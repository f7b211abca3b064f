/*
 * Handles hits from an archer projectile's trigger area. When it enters an enemy trooper or
 * throne, it scales the projectile's Damage by the archer's multiplier for that target and
 * subtracts the result from the target's hit points. Arrow-like projectiles are stuck onto the
 * target first.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class ArcherInfantryHitter : MonoBehaviour
    {
        [SerializeField]
        public ArcherProjectile _projectile;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Trooper"))
            {
                Trooper trooper = collision.GetComponent<Trooper>();

                // Troopers of the projectile's own castle are skipped, so archers never damage
                // their own side.
                if (trooper.Castle != _projectile.Castle)
                {
                    float num = _projectile.Damage * _projectile.ArcherData.ArrowDamageMultiplierAgainstTroops - trooper.TrooperData.RangedBlock;
                    // A RangedBlock larger than the scaled damage would give a negative number,
                    // which would heal the trooper. For example, 10 * 1.5 - 20 = -5 is raised to
                    // 0.
                    num = Mathf.Clamp(num, 0f, float.MaxValue);

                    if (_projectile.ProjectileType == ProjectileType.ArrowLike)
                    {
                        _projectile.GetStuck(trooper.transform, null);
                    }

                    trooper.UnitHP -= num;
                }
            }
            else if (collision.CompareTag("Throne"))
            {
                ThroneRoom throneRoom = collision.GetComponent<ThroneRoom>();

                if (throneRoom.Castle != _projectile.Castle)
                {
                    // Throne hits have no block term.
                    float num = _projectile.Damage * _projectile.ArcherData.ArrowDamageMultiplierAgainstThrone;
                    num = Mathf.Clamp(num, 0f, float.MaxValue);

                    if (_projectile.ProjectileType == ProjectileType.ArrowLike)
                    {
                        _projectile.GetStuck(throneRoom.transform, null);
                    }

                    // The damage is applied to the throne's CastleRoom.
                    throneRoom.CastleRoom.RoomHP -= num;
                }
            }
        }
    }
}
