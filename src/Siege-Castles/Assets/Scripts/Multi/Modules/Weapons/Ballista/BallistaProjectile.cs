/*
 * Ballista projectile type; Start only runs the base Projectile setup.
 */
namespace SiegeCastles
{
	public class BallistaProjectile : Projectile
    {
        protected override void Start()
        {
            base.Start();
        }
    }
}
