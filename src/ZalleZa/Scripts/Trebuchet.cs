/*
 * Trebuchet weapon: Start fixes LaunchPower at 1 and hands the weapon data to the animation
 * handler. Shoot stores the power on the handler and triggers the launch animation, whose handler
 * calls LaunchProjectile, routed through the base launch with the castle's trebuchet flying list.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class Trebuchet : TowerWeaponBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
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
            return LaunchProjectile(launchForce, direction, Castle.FlyingTrebuchetProjectiles);
        }
    }
}
