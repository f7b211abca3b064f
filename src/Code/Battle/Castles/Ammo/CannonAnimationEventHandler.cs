/*
 * Animation event callbacks for the cannon. CreateNewAmmo spawns a ball parented at the bullet
 * creation point. Launch detaches that ball, gives it physics and hands off to the weapon's
 * LaunchProjectile.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class CannonAnimationEventHandler : WeaponAnimationEventHandlerBase
    {
        public void Launch()
        {
            // Launch does nothing while no ammo is loaded.
            if (_towerWeaponBase.LoadedAmmo == null) return;

            // The ball is unparented first so it moves in world space instead of following the
            // tower.
            _towerWeaponBase.LoadedAmmo.transform.parent = null;

            _towerWeaponBase.LoadedAmmoCollider2D = _towerWeaponBase.LoadedAmmo.GetComponent<Collider2D>();
            // The Rigidbody2D is added only now, so a loaded ball is not simulated by physics
            // before launch.
            _towerWeaponBase.LoadedAmmoRB2D = _towerWeaponBase.LoadedAmmo.AddComponent<Rigidbody2D>();

            CannonProjectile
                cannonProjectile = _towerWeaponBase.LoadedAmmo.GetComponent<CannonProjectile>();
            cannonProjectile.enabled = true;
            cannonProjectile.RB2D = _towerWeaponBase.LoadedAmmoRB2D;

            // Continuous detection keeps fast balls from passing through thin colliders between
            // physics steps.
            cannonProjectile.RB2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            cannonProjectile.OnAddRigidbody();

            cannonProjectile.TrailBasic.enabled = true;
            cannonProjectile.Launched = true;

            // The direction is the launch angle object's right axis, and the force is the value
            // Shoot stored.
            _towerWeaponBase.LaunchProjectile(LaunchForce, _towerWeaponBase.LaunchAngle.transform.right);
        }

        public void CreateNewAmmo()
        {
            _towerWeaponBase.LoadedAmmo = Instantiate(
                _towerWeaponBase.PrefabList.GetFromAllPrefabs(AllPrefabs.CannonProjectile),
                _towerWeaponBase.BulletCreationPoint.transform.position, Quaternion.identity,
                _towerWeaponBase.BulletCreationPoint.transform);

            _towerWeaponBase.RefreshLoadedAmmo();
        }
    }
}
