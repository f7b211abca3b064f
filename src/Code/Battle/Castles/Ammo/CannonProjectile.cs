/*
 * A projectile that, besides the base timers, starts the base ExpandCircleCollider coroutine with
 * 0.2.
 */
namespace SiegeCastles
{
    public class CannonProjectile : Projectile
    {
        protected override void Start()
        {
            base.Start();
        }

        public override void StartTimers()
        {
            base.StartTimers();

            StartCoroutine(ExpandCircleCollider(0.2f));
        }
    }
}
