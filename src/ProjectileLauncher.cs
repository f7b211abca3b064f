/*
 * Keeps at most one projectile parked under Holder with physics off. ReloadProjectile creates it,
 * and LaunchProjectile releases it with an impulse built from the angle, power and scale that the
 * aiming code sets beforehand. After a launch the slot is empty, so IsLoaded stays false until the
 * next reload.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class ProjectileLauncher : MonoBehaviour
    {
        public ArcherProjectile Prefab;
        public Transform Holder;
        [HideInInspector]
        public float LaunchAngle;
        [HideInInspector]
        public float LaunchPower;
        [HideInInspector]
        public Vector3 LaunchScale;
        [HideInInspector]
        public ArcherData ArcherData;
        [HideInInspector]
        public Castle Castle;
        private ArcherProjectile _projectile;
        public bool IsLoaded => _projectile != null;

        public void LaunchProjectile()
        {
            if (_projectile != null)
            {
                _projectile.Castle = Castle;
                _projectile.enabled = true;
                _projectile.RB2D.simulated = true;
                _projectile.transform.parent = null;
                _projectile.gameObject.SetActive(true);
                // LaunchAngle is in radians. LaunchScale mirrors the direction, so a negative x
                // scale throws leftward.
                var direction = new Vector2(
                    x: Mathf.Cos(LaunchAngle) * LaunchScale.x,
                    y: Mathf.Sin(LaunchAngle) * LaunchScale.y);
                // LaunchPower is a multiplier around 1, and the archer's start speed turns it into
                // the impulse size.
                var force = direction * LaunchPower * ArcherData.ProjectileStartSpeed;
                _projectile.RB2D.AddForce(force, ForceMode2D.Impulse);
                _projectile.RB2D.angularDrag = ArcherData.AmmoAngularDrag;

                if (_projectile.TrailBasic != null)
                {
                    _projectile.TrailBasic.gameObject.SetActive(true);
                    _projectile.TrailBasic.enabled = true;
                }
                // Passes the projectile to TimedRemove with 30, then drops the reference so
                // further launches do nothing until a reload.
                _projectile.TimedRemove(30f);
                _projectile = null;
            }
        }
        public void ReloadProjectile()
        {
            if (_projectile == null)
            {
                // Parented to Holder with simulation off, so it follows the unit without falling
                // until launch.
                _projectile = Instantiate(Prefab, Holder.position, Holder.rotation, Holder);
                _projectile.ArcherData = ArcherData;
                _projectile.RB2D.simulated = false;
            }
        }
    }
}
