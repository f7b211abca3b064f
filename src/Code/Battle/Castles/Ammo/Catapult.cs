/*
 * A tower weapon that fires through its animator like the cannon, but with launch power fixed at
 * 1. Its projectiles go into the castle's flying catapult list, and it leaves CanDealDamage
 * unchanged.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class Catapult : TowerWeaponBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        #region PROJECTILE

        protected override void Start()
        {
            base.Start();
            // This fixed value means room upgrades do not change the catapult's launch power.
            LaunchPower = 1f;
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
            return base.LaunchProjectile(launchForce, direction, Castle.FlyingCatapultProjectiles);
        }

        #endregion
    }
}
