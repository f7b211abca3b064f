/*
 * A projectile subclass that adds no behaviour; Start only calls the base.
 */
namespace SiegeCastles
{
    public class CatapultProjectile : Projectile
    {
        protected override void Start()
        {
            base.Start();
        }
    }
}
