/*
 * Projectile subclass that the trebuchet launch enables; its Start adds nothing to the base.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class TrebuchetProjectile : Projectile
    {
        protected override void Start()
        {
            base.Start();
        }
    }
}
