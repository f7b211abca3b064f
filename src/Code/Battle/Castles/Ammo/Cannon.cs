/*
 * A tower weapon that fires through its animator. Shoot stores the power in the animation event
 * handler and triggers the launch animation, and that handler later calls LaunchProjectile. Launch
 * power comes from the weapon data combined with the tower room's upgrades.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class Cannon : TowerWeaponBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        #region PROJECTILE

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

        public override Projectile LaunchProjectile(float launchForce, Vector2 direction)
        {
            Projectile projectile = base.LaunchProjectile(launchForce, direction, Castle.FlyingCannonProjectiles);
            // Cannonballs start with damage disabled and are tracked in the castle's flying cannon
            // projectile list.
            projectile.CanDealDamage = false;
            return projectile;
        }

        #endregion
    }
}
