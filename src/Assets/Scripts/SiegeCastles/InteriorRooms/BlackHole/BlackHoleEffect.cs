/*
 * Drives one spawned black hole. Initialize copies tier data and zeroes the scale, then
 * ActivateBlackHole places it and starts a Growing, Active, Shrinking sequence in Update, which
 * scales the object along _growthCurve. When shrinking completes, the object destroys itself and
 * notifies the spawning BlackHole. BlackHoleCatcher children report rigidbodies crossing the inner
 * and outer trigger rings through ObjectCaught and ObjectLost, which move bodies between two
 * lists. FixedUpdate pulls each unparented body in those lists toward the centre, using separate
 * strength and distance falloff per ring and a reduced share for walls and debris.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    public class BlackHoleEffect : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve _growthCurve;

        [Tooltip("Fill this in inspector with reference to InnerTrigger")]
        [SerializeField]
        private CircleCollider2D _innerTrigger;

        [Tooltip("Fill this in inspector with reference to OuterTrigger")]
        [SerializeField]
        private CircleCollider2D _outerTrigger;

        [SerializeField]
        private SpriteRenderer _sRend;

        /// <summary>
        /// Bodies inside the outer ring that are not currently tracked by the inner ring; they get
        /// the weaker outer pull.
        /// </summary>
        private List<Rigidbody2D> _outerOrbiters = new List<Rigidbody2D>();
        /// <summary>
        /// Bodies inside the inner ring; they get the inner pull.
        /// </summary>
        private List<Rigidbody2D> _objectsInRange = new List<Rigidbody2D>();

        /// <summary>
        /// Set by ActivateBlackHole. While false, Update keeps both triggers disabled and
        /// FixedUpdate applies no force.
        /// </summary>
        private bool _activated;
        
        /// <summary>
        /// Each timer measures time spent in its own phase.
        /// </summary>
        private float _growthTimer, _activeTimer, _shrinkTimer;
        private float _growthTime, _shrinkTime, _activeTime, _size;
        private float _gravitationStrength, _gravitationDistanceMultiplier;
        private float _outerGravitationStrength, _outerGravitationDistanceMultiplier;
        
        private BlackHoleItemData _blackHoleData;
        private BlackHole _spawner;
        private BlackHoleState _state;

        public bool IsActivated => _activated;

        private void Awake() {}

        /// <summary>
        /// spawnerInterior may be null, in which case nothing is notified on despawn.
        /// </summary>
        public void Initialize(BlackHoleItemData itemData, BlackHole spawnerInterior = null)
        {
            _blackHoleData = itemData;
            _spawner = spawnerInterior;
            _growthTime = _blackHoleData.GrowthTime;
            _shrinkTime = _blackHoleData.ShrinkTime;
            _activeTime = _blackHoleData.ActiveTime;
            _size = _blackHoleData.Size;
            _gravitationStrength = _blackHoleData.GravitationStrength;
            _gravitationDistanceMultiplier = _blackHoleData.GravitationDistanceMultiplier;
            _outerGravitationStrength = _blackHoleData.OuterGravitationStrength;
            _outerGravitationDistanceMultiplier = _blackHoleData.OuterGravitationDistanceMultiplier;
            
            _sRend.color = _blackHoleData.ColorTint;
            //inner and outer trigger enables happend in update
            _innerTrigger.radius = _blackHoleData.GravitationInnerRadius;
            _outerTrigger.radius = _blackHoleData.GravitationOuterRadius;
            //scale is reset here, this isn't scale but size of effectz
            transform.localScale = new Vector3(0f,0f,0f);

            _state = BlackHoleState.Growing;
        }

        private void Update()
        {
            // The triggers follow _activated every frame, so nothing is caught before
            // ActivateBlackHole.
            _innerTrigger.enabled = _activated;
            _outerTrigger.enabled = _activated;

            if (!_activated) return;
            
            switch (_state)
            {
                case BlackHoleState.Growing:
                    _growthTimer += Time.deltaTime;

                    // The switch to Active is checked before Grow, so the last growing frame still
                    // applies the curve at percent 1.
                    if (_growthTimer >= _growthTime)
                        _state = BlackHoleState.Active;

                    Grow();

                    break;
                case BlackHoleState.Active:

                    _activeTimer += Time.deltaTime;

                    // During Active only the timer advances; the scale is held.
                    if (_activeTimer >= _activeTime)
                        _state = BlackHoleState.Shrinking;

                    break;
                case BlackHoleState.Shrinking:

                    // Shrinking has no transition of its own. Shrink ends the effect once the
                    // timer passes _shrinkTime.
                    _shrinkTimer += Time.deltaTime;

                    Shrink();

                    break;
            }
        }

        // Separate BlackHole logic
        private void FixedUpdate()
        {
            if (!_activated)
                return;
            
            #region Inner Ring
            for (var i = 0; i < _objectsInRange.Count; i++)
            {
                if (_objectsInRange[i] != null)
                {
                    // Bodies with a parent transform get no force but stay in the list.
                    if (_objectsInRange[i].transform.parent != null) 
                        continue;
                    
                    var gravStrength = _gravitationStrength;
                    // Bodies on the Walls or Debris layers get the inner strength scaled by
                    // WallsGravitationMagnitudePercent.
                    if (_objectsInRange[i].gameObject.layer == LayerMask.NameToLayer("Walls") || _objectsInRange[i].gameObject.layer == LayerMask.NameToLayer("Debris"))
                        gravStrength *= _blackHoleData.WallsGravitationMagnitudePercent;
                    
                    var distanceFromCenter = Vector2.Distance(transform.position, _objectsInRange[i].transform.position);
                    // Linear falloff. Example: strength 50, multiplier 4, distance 5 gives 30.
                    // Past 12.5 units the value turns negative and the force points outward.
                    var attractionForce = gravStrength - (distanceFromCenter * _gravitationDistanceMultiplier);
                    
                    // The direction is not normalized, so the force scales with distance too: in
                    // the example above, 30 * 5 = 150.
                    _objectsInRange[i].AddForce(((Vector2)transform.position - (Vector2)_objectsInRange[i].transform.position) * attractionForce);
                }

                else
                    _objectsInRange.Remove(_objectsInRange[i]);
            }
            #endregion
            
            #region Outter Ring
            for (var i = 0; i < _outerOrbiters.Count; i++)
            {
                if (_outerOrbiters[i] != null)
                {
                    if (_outerOrbiters[i].transform.parent != null) 
                        continue;
                    
                    var gravStrength = _outerGravitationStrength;
                    if (_outerOrbiters[i].gameObject.layer == LayerMask.NameToLayer("Walls") || _outerOrbiters[i].gameObject.layer == LayerMask.NameToLayer("Debris"))
	                    gravStrength *= _blackHoleData.WallsGravitationMagnitudePercent;
                    
                    var distanceFromCenter = Vector2.Distance(transform.position, _outerOrbiters[i].transform.position);
                    // Same formula as the inner ring, using the outer strength and multiplier.
                    var attractionForce = gravStrength - (distanceFromCenter * _outerGravitationDistanceMultiplier);
                    
                    _outerOrbiters[i].AddForce(((Vector2)transform.position - (Vector2)_outerOrbiters[i].transform.position) * attractionForce);
                }
                else
                    _outerOrbiters.Remove(_outerOrbiters[i]);
            }
            #endregion
        }

        public void ActivateBlackHole(Vector2 targetPosition)
        {
            if (_activated) return;

            // The position is set once; the effect stays there for its whole life.
            transform.position = targetPosition;
            _activated = true;
            // Only the growth timer is reset here. The active and shrink timers rely on the zero
            // defaults of a freshly instantiated effect.
            _growthTimer = 0f;
        }

        public void Stun()
        {
            // Jumps straight to shrinking, skipping any remaining growth or active time. If
            // already shrinking, the shrink timer keeps its progress.
            _state = BlackHoleState.Shrinking;
        }

        private void Grow()
        {
            // Example: growth time 2 with the timer at 0.5 gives percent 0.25, so the target scale
            // is the curve at 0.25 times _size.
            var percent = Mathf.Clamp01(_growthTimer / _growthTime);
            var baseScale = transform.localScale.x;

            //get target scale from curve
            var targetScale = _growthCurve.Evaluate(percent) * _size;
            //Check increase in scale and set, because of meteor while it's active
            var newScale = Mathf.Max(baseScale, targetScale);
            
            transform.localScale = Vector3.one * newScale;
        }

        private void Shrink()
        {
            // Counts down from 1 to 0. Example: shrink time 2 with the timer at 1.5 gives 0.25.
            var percent = 1 - Mathf.Clamp01(_shrinkTimer / _shrinkTime);

            // At zero the effect deactivates, notifies its spawner and queues its own destruction.
            // Unity destroys the object after the current update, so the scaling below still runs
            // this frame.
            if (percent <= 0)
            {
                _growthTimer = 0f;
                _shrinkTimer = 0f;
                _activated = false;
                _spawner?.OnBlackHoleDespawned();
                Destroy(gameObject);
            }

            //Current scale
            var baseScale = transform.localScale.x;
            //Check current base scale with target scale
            var targetScale = _growthCurve.Evaluate(percent) * _size;
            // Taking the min means shrinking never enlarges the effect.
            var newScale = Mathf.Min(baseScale, targetScale);
            
            transform.localScale = Vector3.one * newScale;
        }

        public void ObjectCaught(Rigidbody2D projectile, BlackHoleRingType ringType)
        {
            switch (ringType)
            {
                case BlackHoleRingType.InnerRing:
                    // Entering the inner ring moves the body out of the outer list, so only the
                    // inner pull applies.
                    if (!_objectsInRange.Contains(projectile))
                    {
                        _objectsInRange.Add(projectile);
                        _outerOrbiters.Remove(projectile);
                    }
                    break;
                default:
                    if (!_outerOrbiters.Contains(projectile))
                    {
                        _outerOrbiters.Add(projectile);
                    }
                    break;
            }
        }
        public void ObjectLost(Rigidbody2D projectile, BlackHoleRingType ringType)
        {

            switch (ringType)
            {
                case BlackHoleRingType.InnerRing:
                    if (_objectsInRange.Contains(projectile))
                    {
                        _objectsInRange.Remove(projectile);
                        // A body leaving the inner ring goes back to the outer list, since it is
                        // still inside the outer ring.
                        _outerOrbiters.Add(projectile);
                    }
                    break;
                default:
                    if (_outerOrbiters.Contains(projectile))
                    {
                        // Leaving the outer ring drops the body from any pull.
                        _outerOrbiters.Remove(projectile);
                    }
                    break;
            }
        }

        private enum BlackHoleState { Growing, Active, Shrinking }
    }
}
