/*
 * Animation events for the ballista. CreateNewAmmo spawns a bolt parented at the weapon's creation
 * point. Launch detaches that bolt, gives it a Rigidbody2D and fires it with the force that
 * Ballista.Shoot stored in LaunchForce.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class BallistaAnimationEventHandler : WeaponAnimationEventHandlerBase
    {
        public new void Launch()
        {
            if (_towerWeaponBase.LoadedAmmo == null) return;

            // Unparenting lets the bolt move freely in world space, and it is also what makes
            // AutoBattleManager treat it as a flying projectile.
            _towerWeaponBase.LoadedAmmo.transform.parent = null;
            _towerWeaponBase.LoadedAmmoRB2D = _towerWeaponBase.LoadedAmmo.gameObject.AddComponent<Rigidbody2D>();

            var ballistaProjectile = _towerWeaponBase.LoadedAmmo.GetComponent<BallistaProjectile>();
            ballistaProjectile.enabled = true;
            ballistaProjectile.RB2D = _towerWeaponBase.LoadedAmmoRB2D;

            // Angular drag, continuous collision and OnAddRigidbody are applied only when the
            // weapon has a Ballista component.
            if (_towerWeaponBase.GetComponent<Ballista>())
            {
                ballistaProjectile.RB2D.angularDrag = WeaponItemData.AmmoAngularDrag;
                ballistaProjectile.RB2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                ballistaProjectile.OnAddRigidbody();
            }

            ballistaProjectile.TrailBasic.enabled = true;

            ballistaProjectile.Launched = true;
            // Fires along the launch-angle object's right axis; Ballista passes this through to
            // the base launch along with its castle's flying-ballista list.
            _towerWeaponBase.LaunchProjectile(LaunchForce, _towerWeaponBase.LaunchAngle.transform.right);
        }
        
        public new void CreateNewAmmo()
        {
            _towerWeaponBase.LoadedAmmo = Object.Instantiate(_towerWeaponBase.PrefabList.GetFromAllPrefabs(AllPrefabs.BallistaProjectile),
                _towerWeaponBase.BulletCreationPoint.transform.position, Quaternion.identity, _towerWeaponBase.BulletCreationPoint.transform);
            // Points the bolt's right axis the same way as the creation point, which matches the
            // axis Launch fires along.
            _towerWeaponBase.LoadedAmmo.transform.right = _towerWeaponBase.BulletCreationPoint.transform.right;
            
            _towerWeaponBase.RefreshLoadedAmmo();
        }
    }
}
