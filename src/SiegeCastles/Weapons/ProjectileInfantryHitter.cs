/*
 * Damages troopers that enter this trigger while the linked projectile is moving faster than 5. It
 * subtracts the projectile's current Damage and halves its velocity on each such hit.
 */
namespace SiegeCastles
{
    using UnityEngine;

    public class ProjectileInfantryHitter : MonoBehaviour
    {
        [SerializeField] public Projectile _projectile;

        void OnTriggerEnter2D(Collider2D collision)
        {
            Trooper trooper = collision.GetComponent<Trooper>();

            if (trooper != null && _projectile.RB2D != null)
            {
                if (_projectile.RB2D.velocity.magnitude > 5)
                {
                    trooper.UnitHP -= _projectile.Damage;
                    _projectile.RB2D.velocity = _projectile.RB2D.velocity * 1f / 2f;//slow down projectile 
                }
            }
        }
    }
}
