/*
 * Asteroid projectile that first rises small and behind the scene, then falls as a full-size
 * hazard. Start pushes it upward and shrinks it. LateUpdate grows it and, once it passes the
 * altitude ceiling with its Collider off, calls ActivateAsteroid to move it and send it falling.
 * The falling parameters come from SetAsteroidData, which must run before that point. Update turns
 * the flame particles along the velocity.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SiegeCastles
{
    public class AsteroidBattle : Projectile
    {
        [SerializeField]
        private SortingGroup sortingGroup;
        [SerializeField]
        private Collider2D troopKiller;
        [SerializeField]
        private GameObject FlameParticleRoot;
        private float _fallingMass;
        private float _projectileDamage;
        private float _projectileScale;
        private float _fallingSpeed;
        private float _fallingAngle;
        private float _fallingHorizontalOffset;
        private float _castleScale;
        private float _launchAltitudeCeiling = 100f;
        private float _projectileScaleGrowthSpeed = 0.25f;
        private AsteroidRainDirection _direction;

        protected override void Start()
        {
            base.Start();

            // During the climb it is drawn far back and troopKiller stays off. ActivateAsteroid
            // raises the order to -30 and turns troopKiller on.
            sortingGroup.sortingOrder = -100;
            troopKiller.enabled = false;

            RB2D.mass = 1;
            RB2D.AddForce(transform.up * 50f, ForceMode2D.Impulse);

            // The int overload of Random.Range excludes its maximum, so the start angle is a whole
            // number from 0 to 358.
            transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 359));
            transform.localScale = new Vector3(.1f, .1f, 1f);

            _ignoreKillPlanes = true;

            StartTimers();
        }

        public void SetAsteroidData(float newMass, float castleDirection, float projectileScale, float damage, AsteroidRainDirection direction, float fallingSpeed, float fallingAngle, float fallingHorizontalOffset)
        {
            _fallingMass = newMass;
            // castleDirection is used as a multiplier for the x offsets and the Behind angle, so
            // -1 mirrors them.
            _castleScale = castleDirection;
            _projectileDamage = damage;
            _projectileScale = projectileScale;
            _direction = direction;
            _fallingSpeed = fallingSpeed;
            _fallingAngle = fallingAngle;
            _fallingHorizontalOffset = fallingHorizontalOffset;
            ElementalModifier = ElementalModifier.Empty;
        }

        protected override void UpdateElementalDisplay()
        {
        }

        public override void StartTimers()
        {
            // Unlike the base StartTimers, this passes 30 and CastleFlyingProjectiles to
            // TimedRemoveFromList.
            StartCoroutine(TimedRemoveFromList(30, CastleFlyingProjectiles));
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // The configured damage is written back every frame, so other changes to Damage last
            // only until the next LateUpdate. A value of zero leaves Damage alone.
            if (_projectileDamage != 0)
            {
                Damage = _projectileDamage;
            }

            // Checking for a disabled Collider makes activation run once, because the Collider is
            // enabled right away.
            if (transform.position.y > _launchAltitudeCeiling && Collider.enabled == false)
            {
                Collider.enabled = true;
                ActivateAsteroid();
                transform.localScale = Vector3.one * _projectileScale;
            }
            else
            {
                if (transform.localScale.x < _projectileScale)
                {
                    // Growth is 0.25 per second. From 0.1 to a target scale of 1, this takes about
                    // 3.6 seconds and may overshoot by one frame's step.
                    transform.localScale += (Vector3.one * Time.deltaTime) * _projectileScaleGrowthSpeed;
                }
            }
        }

        private void ActivateAsteroid()
        {
            Vector2 targetDir;
            float fallingAngle;
            // With int arguments the jitter is -2, -1, 0 or 1 degrees.
            fallingAngle = _fallingAngle + Random.Range(-2, 2);

            switch (_direction)
            {
                case AsteroidRainDirection.Front:
                    transform.position += new Vector3(1 * _castleScale, 0, 0);
                    // Rotating down by a positive angle about z tilts it right; for example, 30
                    // degrees gives about (0.5, -0.87).
                    targetDir = Quaternion.AngleAxis(fallingAngle, Vector3.forward) * Vector2.down;
                    RB2D.velocity = targetDir.normalized * _fallingSpeed;
                    break;

                case AsteroidRainDirection.Above:
                    transform.position += new Vector3((_fallingHorizontalOffset * _castleScale), Random.Range(-6, 2), 0);
                    // (0, -45) normalizes to straight down, so Above ignores the falling angle.
                    // The y shift is a whole number from -6 to 1.
                    targetDir = new Vector2(0, -45);
                    RB2D.velocity = targetDir.normalized * _fallingSpeed;
                    break;

                case AsteroidRainDirection.Behind:
                    transform.position += new Vector3((_fallingHorizontalOffset * _castleScale), 0, 0);
                    // Only Behind multiplies the angle by _castleScale, which mirrors the tilt for
                    // the other side.
                    targetDir = Quaternion.AngleAxis(fallingAngle * _castleScale, Vector3.forward) * Vector2.down;
                    RB2D.velocity = targetDir.normalized * _fallingSpeed;
                    break;
            }

            RB2D.mass = _fallingMass;
            Collider.enabled = true;
            troopKiller.enabled = true;
            sortingGroup.sortingOrder = -30;
            transform.localScale = new Vector3(_projectileScale, _projectileScale, 1);
            EnableBubbleCollision();
        }

        private void Update()
        {
            if (Mathf.Abs(RB2D.velocity.y) > .5f)
            {
                // Atan2(x, y) * -180 / PI gives the z angle that points the flames along the
                // velocity. The rotation eases toward it instead of snapping.
                FlameParticleRoot.transform.rotation = Quaternion.Lerp(FlameParticleRoot.transform.rotation, Quaternion.Euler(0, 0, Mathf.Atan2(RB2D.velocity.x, RB2D.velocity.y) * -180f / Mathf.PI), Time.deltaTime * 1f);
            }
            else
            {
                // When vertical speed is at or below 0.5, the flames ease toward 180 degrees.
                FlameParticleRoot.transform.rotation = Quaternion.Lerp(FlameParticleRoot.transform.rotation, Quaternion.Euler(0, 0, 180), Time.deltaTime * 1f);
            }
        }
    }
}
