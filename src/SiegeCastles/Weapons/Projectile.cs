/*
 * Base behaviour of a fired projectile. RefreshData binds weapon data, effects, the elemental
 * modifier and the firing tower's upgrades; Castle must already be set. StartTimers then schedules
 * launch steps: the collider comes back after 0.1 s, the object is unparented at 0.1 s, the layer
 * switches to bubble collision once the projectile is outside any bubble, and the object is
 * removed after 30 s. Each LateUpdate recomputes Damage from speed and removes projectiles that
 * leave the play area. FixedUpdate pushes them with wind and turns stalled boulders into debris.
 * The collision handlers damage castle rooms and towers, stick arrows into targets and feed the
 * elemental modifier. Removal always takes the projectile out of the shared
 * CastleFlyingProjectiles list before destroying it. Trail particles are borrowed from the
 * particle pool and given back on disable or when the element changes.
 */
namespace SiegeCastles
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityUtilities;

	/// <summary>
	/// Super script for all projectiles fired from the castle.
	/// Each projectile prefab have a projectile type attached.
	/// </summary>
	public abstract class Projectile : MonoBehaviour
	{
		public ProjectileType ProjectileType;
		[SerializeField] private SpriteRenderer _mainSprite;
		[SerializeField] private GameObject _elementalEffectRoot;

		[HideInInspector] public Castle Castle;
		[HideInInspector] public Rigidbody2D RB2D;
		[HideInInspector] public Collider2D Collider;
		[SerializeField] public TrailRenderer TrailBasic;
		[HideInInspector] public float Damage;
		[HideInInspector] public WeaponItemData WeaponItemData;

		private Effects _localEffects;
		private Effects _globalEffects;

		public ElementItemData ElementItemData { get; protected set; }
		public ElementalModifier ElementalModifier { get; protected set; }

		protected bool _startInsideBubble;
		protected bool _bubbleDetected = true;
		protected bool _firstBubbleCheck = true;
		protected bool _collided;
		public bool AffectedByWind = true;
		protected bool _stuckInStatic;
		protected bool _stopped;
		[HideInInspector] public bool CanDealDamage = true;
		public bool DamageHasBeenDealt;
		[HideInInspector] public List<Projectile> CastleFlyingProjectiles;
		public bool Launched; // Has been launched and is moving towards a target
		public bool ActiveInFlight; // Is alive
		protected float _activeInFlightTimer;
		public bool HasHitShield;
		/// <summary>
		/// Starts far from any real position so the first IsMoving check always counts as movement.
		/// </summary>
		private Vector2 _previousPos = new Vector2(100000, 100000);
		public int[] Upgrades;
		private int _activeElementTier;
		private ElementType _activeElement = ElementType.Physical;
		private PoolableParticleSystem _effectTrailParticles;
		private ParticleType _activeTrailParticleType = ParticleType.None;
		protected bool _ignoreKillPlanes;

		/// <summary>
		/// These read WeaponItemData, so they throw until RefreshData has assigned it. The
		/// upgrade-based values also need Upgrades.
		/// </summary>
		public virtual float AmmoGravity { get { return WeaponItemData.AmmoGravity; } }
		public virtual float AmmoMass { get { return WeaponItemData.GetAmmoMass(Upgrades); } }
		public virtual float AmmoImpactDamageMultiplier { get { return WeaponItemData.GetAmmoImpactDamageMultiplier(Upgrades); } }
		public virtual float AmmoLinearDrag { get { return WeaponItemData.AmmoLinearDrag; } }
		public virtual float AmmoAngularDrag { get { return WeaponItemData.AmmoAngularDrag; } }

		protected void Awake()
		{
			Collider = GetComponent<Collider2D>();
		}

		protected void OnDisable()
		{
			ReturnTrailToPool();
		}

		protected virtual void Start()
		{
			// Physics values are applied here only if a Rigidbody2D was assigned before Start.
			// Otherwise the code that adds the body calls OnAddRigidbody itself.
			if (RB2D != null) { OnAddRigidbody(); }
		}


		public void OnAddRigidbody()
		{
			RB2D.gravityScale = AmmoGravity;
			RB2D.mass = AmmoMass;
		}

		public virtual void StartTimers()
		{
			// Keeps the collider off for the first 0.1 s, presumably so the projectile does not
			// hit its own castle while it is still parented to it.
			StartCoroutine(ActivateCollider(0.1f));
			StartCoroutine(RelaseFromParent(0.1f));
			StartCoroutine(CheckBubble(0.25f));
			StartCoroutine(TimedRemoveFromList(30f, CastleFlyingProjectiles));
		}

		public void TimedRemove(float time = 30f)
		{
			StartCoroutine(TimedRemoveFromList(time, CastleFlyingProjectiles));
		}

		/// <summary>
		/// Castle.Weapons must contain a weapon whose LoadedAmmo is this object. Otherwise Find
		/// returns null and reading TowerTop throws.
		/// </summary>
		public void RefreshData(WeaponItemData itemData, Effects localEffects, Effects globalEffects, ElementItemData elemental)
		{
			WeaponItemData = itemData;
			_localEffects = localEffects;
			_globalEffects = globalEffects;
			ElementItemData = elemental;
			ElementalModifier = elemental.GetModifier();
			// Resets the modifier before giving it this weapon's config for its element, so no
			// state carries over from an earlier use.
			ElementalModifier.Reset();
			ElementalModifier.AssignElementalConfig(itemData.GetElementalConfigOrDefault(ElementalModifier.Type));
			Upgrades = Castle.Weapons.Find(weapon => weapon != null && weapon.LoadedAmmo == gameObject).TowerTop.RoomData.Upgrades;
			UpdateElementalDisplay();
		}

		protected virtual void UpdateElementalDisplay()
		{
			ElementType element = ElementalModifier.Type;
			// After the element has triggered, the projectile is shown as plain physical.
			if (ElementalModifier.HasBeenTriggered)
			{
				element = ElementType.Physical;
			}
			_activeElement = element;
			WeaponElementalConfig config = WeaponItemData.GetElementalConfigOrDefault(element);
			if (config != null)
			{
				UpdateProjectileSprite(element, config);
				UpdateTrailParticles(element, config);
			}
			else
			{
				Debug.LogError($"Invalid elemental config {element} for weapontype {WeaponItemData.Type} tier {WeaponItemData.Tier}");
			}
		}

		protected void UpdateProjectileSprite(ElementType type, WeaponElementalConfig config)
		{
			_mainSprite.sprite = config.ProjectileBaseSprite;
		}

		protected void UpdateTrailParticles(ElementType type, WeaponElementalConfig config)
		{
			// The basic trail shows only after launch and while the projectile is not stuck.
			TrailBasic.enabled = config.ShowNormalTrail && !_stuckInStatic && Launched;
			// Computed before any return to the pool. When an existing trail is dropped because
			// the particle type changed, this stays false, so the replacement is only acquired on
			// a later call.
			bool updatePool = _effectTrailParticles == null && config.TrailParticle != ParticleType.None;
			bool showTrail = GenericManager<StateManager>.Instance.CurrentState.InBattle() && ActiveInFlight;

			// Gives the trail back when its particle type no longer matches the config, or when
			// the projectile is not in battle or not in flight.
			if ((_effectTrailParticles != null && _activeTrailParticleType != config.TrailParticle) || showTrail == false)
			{
				ReturnTrailToPool();
			}

			if (updatePool && showTrail)
			{
				_activeTrailParticleType = config.TrailParticle;
				var pooledPSComponent = GenericManager<ParticleManager>.Instance.GetParticlePoolObject(config.TrailParticle);
				// The pool can return nothing, and the projectile then flies without effect
				// particles.
				if (pooledPSComponent != null)
				{
					_effectTrailParticles = pooledPSComponent.component;
					_effectTrailParticles.transform.SetParent(_elementalEffectRoot.transform);
					_effectTrailParticles.transform.localPosition = Vector3.zero;
				}
			}
		}

		protected void ReturnTrailToPool()
		{
			if (_effectTrailParticles == null) { return; }
			_activeTrailParticleType = ParticleType.None;
			// The particle system stops looping and is unparented rather than destroyed, so it can
			// finish playing and be reused.
			_effectTrailParticles.StopLooping();
			_effectTrailParticles.transform.SetParent(null);
			_effectTrailParticles = null;
		}

		/// <summary>
		/// Only a launched boulder-like projectile can report that it has stopped, and only when it
		/// moved less than 0.01 units since the last moving check. The stored position is not
		/// updated on a stopped result.
		/// </summary>
		private bool IsMoving()
		{
			Vector2 bulletPos = transform.position;
			float threshold = 0.01f;

			if (Vector2.Distance(bulletPos, _previousPos) < threshold && Launched && ProjectileType == ProjectileType.BoulderLike)
			{
				return false;
			}
			_previousPos = bulletPos;
			return true;
		}

		protected virtual void LateUpdate()
		{
			if (RB2D == null) { return; }
			if (ActiveInFlight && _ignoreKillPlanes == false)
			{
				// Anything beyond 110 units left or right, or below -35 in y, is removed. There is
				// no upper y limit.
				float limitRight = 110;
				float limitYMinimum = 35;
				if ((transform.position.x < -limitRight || transform.position.x > limitRight || transform.position.y < -limitYMinimum))
				{
					ReturnTrailToPool();
					RemoveImmediate();
					return;
				}
			}
			if (ActiveInFlight)
			{
				_activeInFlightTimer += Time.deltaTime;
				if (_startInsideBubble)
				{
					// Converts the layer index into a one-bit mask for the overlap test.
					int mask = 1 << LayerMask.NameToLayer("BubbleCollider");
					if (Physics2D.OverlapPoint(transform.position, mask) == null)
					{
						// Once the projectile is no longer over a bubble collider, CheckBubble's
						// polling loop can end.
						_startInsideBubble = false;
					}
				}
			}

			// While damage is disabled, Damage is forced to zero every frame.
			if (!CanDealDamage) { Damage = 0f; return; }
			// Damage is the speed times the Effects result for WeaponImpactDamage from the ammo
			// multiplier. At speed 1 or below, the last computed value is kept.
			if (RB2D.velocity.magnitude > 1f)
			{
				Damage = RB2D.velocity.magnitude * Effects.CalculatePositiveModifierResult(_localEffects, _globalEffects, EffectType.WeaponImpactDamage, AmmoImpactDamageMultiplier);
			}

			if (RB2D.velocity.magnitude > 2f && ProjectileType == ProjectileType.ArrowLike)
			{
				// Arrows faster than 2 are turned to point along their velocity.
				transform.up = RB2D.velocity;
			}
		}

		#region Actions

		/// <summary>
		/// Freezes the projectile onto the target. Its collider and simulation are switched off and
		/// it is reparented, so it then moves with the target.
		/// </summary>
		public void GetStuck(Transform targetTransform, List<Projectile> castleProjectileList)
		{
			if (!gameObject.IsDestroyed())
			{
				RemoveFromList(castleProjectileList);
			}

			_stuckInStatic = true;

			TrailBasic.enabled = false;
			RB2D.velocity = new Vector2(0f, 0f);
			Collider.enabled = false;
			RB2D.simulated = false;
			transform.parent = targetTransform.transform;
		}

		/// <summary>
		/// Destroys the object after the delay. Destroy is deferred to the end of the frame, so
		/// StopAllCoroutines still runs, and any exception is swallowed.
		/// </summary>
		public IEnumerator TimedRemoveFromList(float time, List<Projectile> list)
		{
			yield return new WaitForSeconds(time);
			RemoveFromList(list);
			ActiveInFlight = false;
			try
			{
				Destroy(gameObject);
				StopAllCoroutines();
			}
			catch (System.Exception)
			{
			}

		}

		public void RemoveFromList(List<Projectile> list)
		{
			if (list == null) { return; }
			try
			{
				list.Remove(this);
			}
			catch (System.Exception)
			{
			}
		}

		public void RemoveImmediate()
		{
			RemoveFromList(CastleFlyingProjectiles);
			ActiveInFlight = false;
			try
			{
				Destroy(gameObject);
			}
			catch (System.Exception)
			{
			}
		}

		public IEnumerator CheckBubble(float time)
		{
			yield return new WaitForSeconds(time);

			// Polls at the same interval until the projectile leaves the bubble it started in.
			while (_startInsideBubble) { yield return new WaitForSeconds(time); }

			EnableBubbleCollision();
		}

		protected void EnableBubbleCollision()
		{
			try
			{
				gameObject.layer = LayerMask.NameToLayer("ProjectileCollideBubble");
			}
			catch (System.Exception e)
			{
				Debug.LogWarning("EnableBubbleCollision System.Exception :" + e.Message);
			}
		}

		public IEnumerator ActivateCollider(float time)
		{
			Collider.enabled = false;
			yield return new WaitForSeconds(time);
			Collider.enabled = true;
		}

		public IEnumerator RelaseFromParent(float time)
		{
			yield return new WaitForSeconds(time);
			transform.parent = null;
		}

		/// <summary>
		/// Grows a circle collider from 10 % of its set radius back to full over the given seconds.
		/// For example, with radius 1 and length 0.5 it starts near 0.1 and reaches 1 after 0.5 s.
		/// It only turns damage back on once it finishes. Any other collider type leaves it
		/// unchanged.
		/// </summary>
		public IEnumerator ExpandCircleCollider(float length)
		{
			if (Collider is CircleCollider2D == false) { yield break; }

			float time = 0;
			CircleCollider2D collider = (CircleCollider2D)Collider;
			float endRadius = collider.radius;
			float startRadius = endRadius * 0.1f;
			collider.radius = 0;

			while (collider.radius < endRadius)
			{
				time += Time.deltaTime / length;
				collider.radius = Mathf.Lerp(startRadius, endRadius, time);
				yield return null;
			}
			collider.radius = endRadius;
			CanDealDamage = true;
		}
		#endregion

		#region Collisions
		protected virtual void OnCollisionEnter2D(Collision2D collision)
		{
			// Collisions are ignored until ActivateCollider has re-enabled the collider.
			if (!Collider.enabled) { return; }
			if (gameObject.IsDestroyed()) { return; }
			Projectile projectile = collision.gameObject.GetComponent<Projectile>();

			// A projectile that has become debris reacts only to other projectiles, by destroying
			// itself.
			if (gameObject.layer == LayerMask.NameToLayer("Debris"))
			{
				if ((bool)projectile)
				{
					Destroy(gameObject);
				}
				return;
			}

			if (collision.gameObject.CompareTag("SpecialArcaneShield"))
			{
				HasHitShield = true;
			}

			// A physical projectile that is slow or has no damage ignores the hit. An elemental
			// one carries on even when slow.
			if ((RB2D == null || RB2D.velocity.magnitude <= 1f || Damage <= 0f) && _activeElement == ElementType.Physical) { return; }

			RB2D.drag = AmmoLinearDrag;
			RB2D.angularDrag = AmmoAngularDrag;
			bool collideGrass = collision.gameObject.CompareTag("GroundGrassA01") || collision.gameObject.CompareTag("GroundWinterA01") || collision.gameObject.CompareTag("GroundAutumnA01");
			CastleRoomBase castleRoomBase = collision.gameObject.GetComponent<CastleRoomBase>();
			// A hit on another projectile slower than the modifier's minimum velocity skips the
			// elemental reaction.
			bool wasTriggered = projectile != null && ElementalModifier.MinProjectileImpactTriggerVelocity > collision.relativeVelocity.magnitude;

			// The element is captured before the modifier can change it, so room resistance uses
			// the element the projectile had at impact.
			ElementType prevElement = _activeElement;
			
			if (!wasTriggered)
			{
				this.ElementalModifier?.OnElementCollision(this, collision);
				UpdateElementalDisplay();
			}

			if (castleRoomBase != null)
			{
				RemoveFromList(CastleFlyingProjectiles);
				var blockMaterial = castleRoomBase.RoomData.BlockMaterial;
				var resist = castleRoomBase.ItemData.GetElementalResistance(prevElement);
				// For example, 20 damage against a resistance of 0.5 removes 10 HP.
				castleRoomBase.RoomHP = castleRoomBase.RoomHP - (Damage * resist);

				if (ProjectileType == ProjectileType.ArrowLike)
				{
					// Arrows stick in penetrable block materials and are destroyed on any other
					// material.
					if (ItemDataStore.Reference.RoomBlockData(blockMaterial).ArrowPenetrable)
						GetStuck(castleRoomBase.transform, CastleFlyingProjectiles);
					else
						Destroy(gameObject);
				}

				Damage = 0f;
				_collided = true;
				return;
			}

			if (projectile)
			{
				_collided = true;
			}

			// A first hit on a debris object, by anything that is not a projectile, destroys that
			// debris.
			bool aCollideGround = (!projectile && !_collided) && collision.gameObject.layer == LayerMask.NameToLayer("Debris");

			if (aCollideGround)
			{
				Destroy(collision.gameObject);
			}

			// Arrows landing on grass, winter or autumn ground stop flying and stick in it.
			if (ProjectileType == ProjectileType.ArrowLike && collideGrass)
			{
				RemoveFromList(CastleFlyingProjectiles);
				ActiveInFlight = false;
				GetStuck(collision.transform, CastleFlyingProjectiles);
				Damage = 0f;
			}
		}
		protected virtual void OnTriggerEnter2D(Collider2D collision)
		{
			if (!Collider.enabled) { return; }
			if (gameObject.IsDestroyed()) { return; }
			// A projectile counts as starting inside a bubble only if it touches one within its
			// first 0.2 s of flight, and this is checked only once.
			if (collision.CompareTag("ArcaneBubbleTrigger") && _firstBubbleCheck && _activeInFlightTimer < 0.2f)
			{
				_firstBubbleCheck = false;
				_startInsideBubble = true;
			}
			if (RB2D != null)
			{
				if (RB2D.velocity.magnitude > 1f && Damage > 0f)
				{
					TowerWeaponBase tower = collision.gameObject.GetComponentInChildren<TowerWeaponBase>();
					if ((bool)tower)
					{
						RemoveFromList(CastleFlyingProjectiles);
						if (ProjectileType == ProjectileType.BoulderLike)
						{
							tower.DealDamage(Damage);
							// A boulder keeps a quarter of its velocity after hitting a tower and
							// deals damage only once, because Damage is zeroed.
							RB2D.velocity = RB2D.velocity * 1f / 4f;
							_collided = true;
							Damage = 0f;
						}
						else if (ProjectileType == ProjectileType.ArrowLike)
						{
							tower.DealDamage(Damage);
							GetStuck(tower.transform, CastleFlyingProjectiles);
							Damage = 0f;
						}
						this.ElementalModifier?.OnElementCollision(this, collision);
						UpdateElementalDisplay();
					}
				}
			}
		}

		#endregion

		#region Physics
		protected virtual void FixedUpdate()
		{
			// Wind pushes only while the horizontal speed is below the wind's magnitude, and never
			// after a hit. With wind 3, a speed of 2 gets pushed and a speed of 4 does not.
			if (AffectedByWind && RB2D != null && Mathf.Abs(RB2D.velocity.x) < Mathf.Abs(BattleManagerBase.Instance.WindPower) && !_collided)
			{
				RB2D.AddForce(new Vector2(BattleManagerBase.Instance.WindPower, 0f), ForceMode2D.Force);
			}

			// A stalled boulder becomes debris and is removed about 0.05 s later.
			if (!IsMoving())
			{
				gameObject.layer = LayerMask.NameToLayer("Debris");
				TimedRemove(0.05f);
			}
		}
		#endregion
	}
}
