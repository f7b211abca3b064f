/*
 * Animation event callbacks for the catapult. CreateNewAmmo spawns a stone parented at the bullet
 * creation point. Launch detaches that stone, adds a Rigidbody2D and calls the weapon's
 * LaunchProjectile.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class CatapultAnimationEventHandler : WeaponAnimationEventHandlerBase
    {
        public void Launch()
        {
            if (_towerWeaponBase.LoadedAmmo == null) return;

            // The stone is unparented so it flies in world space instead of following the tower.
            _towerWeaponBase.LoadedAmmo.transform.parent = null;

            _towerWeaponBase.LoadedAmmoCollider2D = _towerWeaponBase.LoadedAmmo.GetComponent<Collider2D>();
            // Physics is added only at launch, so a loaded stone stays unsimulated until then.
            _towerWeaponBase.LoadedAmmoRB2D = _towerWeaponBase.LoadedAmmo.gameObject.AddComponent<Rigidbody2D>();

            CatapultProjectile
                catapultProjectile = _towerWeaponBase.LoadedAmmo.GetComponent<CatapultProjectile>();

            catapultProjectile.enabled = true;
            catapultProjectile.RB2D = _towerWeaponBase.LoadedAmmoRB2D;

            // Angular drag, continuous collision detection and OnAddRigidbody apply only when the
            // weapon object has a Catapult component; otherwise the new rigidbody keeps Unity's
            // defaults.
            if (_towerWeaponBase.GetComponent<Catapult>())
            {
                // Angular drag from the weapon data slows the stone's spin in flight.
                catapultProjectile.RB2D.angularDrag = WeaponItemData.AmmoAngularDrag;
                catapultProjectile.RB2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                catapultProjectile.OnAddRigidbody();
            }

            catapultProjectile.TrailBasic.enabled = true;
            catapultProjectile.Launched = true;

            // The force comes from Shoot, and the direction is the launch angle object's right
            // axis.
            _towerWeaponBase.LaunchProjectile(LaunchForce, _towerWeaponBase.LaunchAngle.transform.right);
        }

        public void CreateNewAmmo()
        {
            _towerWeaponBase.LoadedAmmo = Instantiate(
                _towerWeaponBase.PrefabList.GetFromAllPrefabs(AllPrefabs.CatapultProjectile),
                _towerWeaponBase.BulletCreationPoint.transform.position, Quaternion.identity,
                _towerWeaponBase.BulletCreationPoint.transform);

            _towerWeaponBase.RefreshLoadedAmmo();
        }
    }
}
