/*
 * Ballista tower weapon. Start sets the launch speed from the room's upgrades. Shoot gives the
 * force to the animation event handler and triggers the "launch" animation, whose event fires the
 * bolt. LaunchProjectile records the bolt in the castle's flying-ballista list.
 */
namespace SiegeCastles
{
    public class Ballista : TowerWeaponBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            LaunchPower = WeaponItemData.GetProjectileStartSpeed(TowerTop.RoomData.Upgrades);
            _animationEventHandler.WeaponItemData = WeaponItemData;
        }

        public override void Shoot(float power)
        {
            base.Shoot(power);
            _animationEventHandler.LaunchForce = power;
            Animator.SetTrigger("launch");
        }
        
        public override Projectile LaunchProjectile(float launchForce, UnityEngine.Vector2 direction)
        {
            return base.LaunchProjectile(launchForce, direction, Castle.FlyingBallistaProjectiles);
        }
    }
}
