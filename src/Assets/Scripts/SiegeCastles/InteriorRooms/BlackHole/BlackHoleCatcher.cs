/*
 * Relays 2D trigger enter and exit events from one ring collider to the owning BlackHoleEffect,
 * tagged with this catcher's serialized ring type. Colliders with no Rigidbody2D on their own
 * object are ignored.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class BlackHoleCatcher : MonoBehaviour
    {
        [SerializeField] 
        private BlackHoleEffect _blackHole;

        [SerializeField] 
        private BlackHoleRingType _ringType;

        private void OnTriggerEnter2D(Collider2D projectile)
        {
            var projectileRB = projectile.GetComponent<Rigidbody2D>();
            if(projectileRB != null)
                _blackHole.ObjectCaught(projectileRB, _ringType);
        }

        private void OnTriggerExit2D(Collider2D projectile)
        {
            var projectileRB = projectile.GetComponent<Rigidbody2D>();

            if(projectileRB != null)
                _blackHole.ObjectLost(projectileRB, _ringType);
        }
    }
}
