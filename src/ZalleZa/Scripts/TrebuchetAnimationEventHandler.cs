/*
 * Animation-event side of the trebuchet: CreateNewAmmo instantiates a projectile parented to the
 * bullet creation point and refreshes its data. Launch detaches that ammo, gives it a Rigidbody2D,
 * enables its TrebuchetProjectile and hands off to the weapon's LaunchProjectile with the stored
 * force and the launch angle's right vector.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class TrebuchetAnimationEventHandler : WeaponAnimationEventHandlerBase
    {
        public void Launch()
        {
            // Nothing to throw if the ammo was never created or was already launched and cleared.
            if (_towerWeaponBase.LoadedAmmo == null)
                return;

            _towerWeaponBase.LoadedAmmo.transform.parent = null;
            _towerWeaponBase.LoadedAmmoCollider2D = _towerWeaponBase.LoadedAmmo.GetComponent<Collider2D>(); // required if editing the Weight
            // Added here and stored on the weapon because LaunchProjectile applies its impulse to
            // LoadedAmmoRB2D.
            _towerWeaponBase.LoadedAmmoRB2D = _towerWeaponBase.LoadedAmmo.AddComponent<Rigidbody2D>();
            TrebuchetProjectile ammoTrebuchet = _towerWeaponBase.LoadedAmmo.GetComponent<TrebuchetProjectile>();
            ammoTrebuchet.enabled = true;
            ammoTrebuchet.RB2D = _towerWeaponBase.LoadedAmmoRB2D;
            // Drag, continuous collision and OnAddRigidbody are applied only when the weapon
            // object has a Trebuchet component.
            if (_towerWeaponBase.GetComponent<Trebuchet>())
            {
                ammoTrebuchet.RB2D.angularDrag = WeaponItemData.AmmoAngularDrag;
                ammoTrebuchet.RB2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                ammoTrebuchet.OnAddRigidbody();
            }
            ammoTrebuchet.TrailBasic.enabled = true;
            ammoTrebuchet.Launched = true;

            _towerWeaponBase.LaunchProjectile(LaunchForce, _towerWeaponBase.LaunchAngle.transform.right);
        }

        public void CreateNewAmmo()
        {
            _towerWeaponBase.LoadedAmmo = GameObject.Instantiate(_towerWeaponBase.PrefabList.GetFromAllPrefabs(AllPrefabs.TrebuchetProjectile), _towerWeaponBase.BulletCreationPoint.transform.position, Quaternion.identity, _towerWeaponBase.BulletCreationPoint.transform);
            _towerWeaponBase.RefreshLoadedAmmo();
        }
    }
}
