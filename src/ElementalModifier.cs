/*
 * Base class for the effect an element adds to a projectile. A collision enters through either
 * OnElementCollision overload, which does nothing once HasBeenTriggered is set. ResolveCollision
 * then routes it to one virtual handler, chosen by what was hit: another projectile's element, an
 * arcane bubble shield, debris or a wall. Subclasses override the handlers and call the shared
 * helpers for particles, audio, implosion, explosion, area damage and bounces. Nullify and Consume
 * set the trigger flag and Reset clears it, except on modifiers made by Empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class ElementalModifier
	{
		public virtual ElementItemData ItemData { get; set; }
		public virtual ElementType Type => ElementType.Physical;
		public bool HasBeenTriggered { get; private set; }

		public WeaponElementalConfig WeaponElementalConfig { get; private set; }

		public virtual AudioType ActivationAudioEffect
		{
			get => AudioType.AudioFilePlaceholderPool;
		}

		/// <summary>
		/// Each read makes a new modifier that is already triggered and cannot reset, so every
		/// OnElementCollision call on it returns at once.
		/// </summary>
		public static ElementalModifier Empty => new ElementalModifier()
		{
			HasBeenTriggered = true,
			WeaponElementalConfig = null,
			_canReset = false
		};

		/// <summary>
		/// Cleared only by Empty; it guards Reset so an empty modifier stays triggered.
		/// </summary>
		private bool _canReset = true;

		public void AssignElementalConfig(WeaponElementalConfig config)
		{
			WeaponElementalConfig = config;
		}
		
		/// <summary>
		/// Returns null when the item has no activation particle or the pool hands back nothing.
		/// </summary>
		protected virtual PoolableParticleSystem SpawnElementalActivationParticles()
		{
			if (ItemData.EffectActivationParticle == ParticleType.EMPTY)
			{
				return null;
			}

			return GenericManager<ParticleManager>.Instance
				.GetParticlePoolObject(ItemData.EffectActivationParticle)?.component;
		}

		protected virtual void SpawnElementalActivationParticles(Projectile origin, Transform transform)
		{
			SpawnElementalActivationAudio();
			
			PoolableParticleSystem effect = SpawnElementalActivationParticles();
			if (effect != null)
			{
				effect.transform.position = transform.position;
				foreach (ParticleSystem ps in effect.PS)
				{
					// Scale grows with the base-2 log of a fifth of the ammo mass. AmmoMass 20
					// gives log2(4) = 2, so twice ParticleVisualScale; AmmoMass 10 gives exactly
					// ParticleVisualScale.
					ps.transform.localScale = 
						Vector3.one
						* Mathf.Log(origin.AmmoMass / 5f, 2f)
						* ItemData.ParticleVisualScale;
				}
			}
		}

		protected virtual void SpawnElementalActivationAudio()
		{
			AudioManager am = GenericManager<AudioManager>.Instance;
			// Only requests a pooled audio object for ActivationAudioEffect; the returned object
			// is not used here.
			am.GetAudioPoolObject(ActivationAudioEffect);
		}

		protected virtual PoolableParticleSystem SpawnElementalBounceParticles()
		{
			if (ItemData.BounceParticle == ParticleType.EMPTY)
			{
				return null;
			}

			return GenericManager<ParticleManager>.Instance
				.GetParticlePoolObject(ItemData.BounceParticle)?.component;
		}

		protected virtual void SpawnElementalBounceParticles(Transform origin)
		{
			PoolableParticleSystem effect = SpawnElementalBounceParticles();
			if (effect != null)
			{
				effect.transform.position = origin.position;
				foreach (ParticleSystem ps in effect.PS)
				{
					// Bounce particles ignore ammo mass, unlike activation particles.
					ps.transform.localScale = Vector3.one * ItemData.ParticleVisualScale;
				}
			}
		}

		protected virtual IReadOnlyList<Collider2D> ImplosionSelector(Projectile origin) => new Collider2D[] { };
		/// <summary>
		/// This class is not a MonoBehaviour, so a component has to start the iterator as a
		/// coroutine; the callback then runs one frame later.
		/// </summary>
		protected IEnumerator NextFrame(System.Action callback)
		{
			yield return null;
			callback();
		}

		/// <summary>
		/// Pulls every selected rigidbody toward the origin with an impulse. The base
		/// ImplosionSelector returns nothing, so a subclass overrides it along with
		/// CalculateImplosionForce, whose base logs an error and returns 0.
		/// </summary>
		protected virtual void Implode(Projectile origin)
		{
			Vector3 originPosition = origin.transform.position;
			IEnumerable<Collider2D> targetColliders = ImplosionSelector(origin);
			foreach (Collider2D target in targetColliders)
			{
				if (target.gameObject == origin.gameObject) continue;
				if (target == null) continue;
				if (target.attachedRigidbody == null) continue;

				Rigidbody2D targetRigidBody = target.attachedRigidbody;
				Vector2 targetPosition = targetRigidBody.position;
				float implosionForce = CalculateImplosionForce(originPosition, targetPosition);
				// Debris takes a fifth of the force, and all force scales with ammo mass: force 10
				// on debris with AmmoMass 3 gives an impulse of 6.
				if (targetRigidBody.gameObject.layer == LayerMask.NameToLayer("Debris"))
				{
					implosionForce *= 0.2f;
				}
				implosionForce *= origin.AmmoMass;

				
				Vector2 implosionDirection = (new Vector2(originPosition.x, originPosition.y) - targetPosition)
					.normalized;

				targetRigidBody.AddForce(implosionDirection * implosionForce, ForceMode2D.Impulse);
			}
		}

		protected virtual IReadOnlyList<Collider2D> ExplosionSelector(Projectile origin) => new Collider2D[] {};

		/// <summary>
		/// Works like Implode with the direction reversed, pushing targets away from the origin;
		/// the debris and ammo mass scaling are the same.
		/// </summary>
		protected virtual void Explode(Projectile origin)
		{
			Vector3 originPosition = origin.transform.position;
			IEnumerable<Collider2D> targetColliders = ExplosionSelector(origin);
			foreach (Collider2D target in targetColliders)
			{
				if (target.gameObject == origin.gameObject) continue;
				if (target == null) continue;
				if (target.attachedRigidbody == null) continue;

				Rigidbody2D targetRigidBody = target.attachedRigidbody;
				Vector2 targetPosition = targetRigidBody.position;
				float implosionForce = CalculateExplosionForce(originPosition, targetPosition);
				if (targetRigidBody.gameObject.layer == LayerMask.NameToLayer("Debris"))
				{
					implosionForce *= 0.2f;
				}
				implosionForce *= origin.AmmoMass;

				
				Vector2 implosionDirection = (targetPosition - new Vector2(originPosition.x, originPosition.y)).normalized;

				targetRigidBody.AddForce(implosionDirection * implosionForce, ForceMode2D.Impulse);
			}
		}
		
		protected virtual List<CastleRoomBase> AoEDamagerSelector(Projectile origin) => new List<CastleRoomBase>();
		
		/// <summary>
		/// Damages each selected room by the subclass's distance-based damage times resistance
		/// times ammo mass. Weapons on armed tower tops take damage times resistance without the
		/// mass factor: damage 5, resistance 2 and AmmoMass 4 remove 40 RoomHP and deal 10 to the
		/// weapon.
		/// </summary>
		protected virtual void AoEDamage(Projectile origin)
		{
			Vector3 originPosition = origin.transform.position;
			List<CastleRoomBase> targets = AoEDamagerSelector(origin);
			foreach (CastleRoomBase target in targets)
			{
				BlockMaterial elementResistanceData = target.RoomData.BlockMaterial;
				float resistance = target.ItemData.GetElementalResistance(Type);
				float damage = CalculateAoEDamage(origin.transform.position, target.transform.position);
				target.RoomHP -= damage * resistance * origin.AmmoMass;
				if (target.RoomData.RoomBlockType == RoomBlockType.TowerTop
					&& target.RoomData.ArmStatus != TowerTopArmStatus.NotArmed)
				{
					TowerTop tower = (TowerTop) target;
					tower.CurrentWeapon?.DealDamage(damage * resistance);
				}
			}
		}

		protected virtual void BounceBoost(Projectile origin, Transform other, float force)
		{
			// The impulse is not normalised, so it grows with the distance between centres: 2
			// units apart with force 3 gives an impulse of magnitude 6.
			var deltaPosition = origin.transform.position - other.position;
			origin.RB2D.AddForce((Vector2) deltaPosition * force, ForceMode2D.Impulse);
		}

		protected virtual float CalculateImplosionForce(Vector2 originPosition, Vector2 targetPosition)
		{
			Debug.LogError("Implement CalculateImplosionForce in the element that uses it");
			return 0;
		}

		protected virtual float CalculateExplosionForce(Vector2 originPosition, Vector2 targetPosition)
		{
			Debug.LogError("Implement CalculateExplosionForce in the element that uses it");
			return 0;
		}

		protected virtual float CalculateAoEDamage(Vector2 originPosition, Vector2 targetPosition)
		{
			Debug.LogError("Implement CalculateAoEDamage in the element that uses it");
			return 0;
		}

		public virtual float MinProjectileImpactTriggerVelocity => 0;

		/// <summary>
		/// Only a Projectile on the hit object itself counts as a projectile hit, and it is
		/// dispatched by that projectile's element type. Otherwise an ArcaneBubbleShield on the
		/// object or a parent takes precedence, then the Debris layer, and anything else is treated
		/// as a wall or static.
		/// </summary>
		protected void ResolveCollision(Projectile origin, GameObject collisionTarget, Collision2D collisionInfo = null)
		{
			Projectile projectile = collisionTarget.GetComponent<Projectile>();
			if (projectile == null)
			{
				ArcaneBubbleShield arcaneBubbleShield = collisionTarget.GetComponentInParent<ArcaneBubbleShield>();
				if (arcaneBubbleShield != null)
				{
					OnArcaneBubbleCollision(origin, arcaneBubbleShield.ArcaneBubble);
				}
				else if (collisionTarget.layer == LayerMask.NameToLayer("Debris"))
				{
					OnDebrisCollision(origin, collisionTarget.gameObject);
				}
				else
				{
					OnWallStaticCollision(origin, collisionTarget.gameObject);
				}
				return;
			}

			ElementType type = projectile.ElementalModifier.Type;
			switch (type)
			{
				case ElementType.Physical:
					OnPhysicalCollision(origin, projectile);
					break;
				case ElementType.Arcane:
					OnArcaneCollision(origin, projectile);
					break;
				case ElementType.Fire:
					OnFireCollision(origin, projectile);
					break;
				case ElementType.Electric:
					OnElectricCollision(origin, projectile);
					break;
				default:
					Debug.LogError($"Elemental collision not defined against type {type}");
					break;
			}
			
		}

		public void OnElementCollision(Projectile origin, Collision2D collisionInfo)
		{
			// Both overloads share this gate, so once Nullify or Consume has run no handler fires
			// until Reset clears the flag.
			if (HasBeenTriggered) return;

			
			
			ResolveCollision(origin, collisionInfo.gameObject, collisionInfo);
		}

		public void OnElementCollision(Projectile origin, Collider2D otherCollider)
		{
			if (HasBeenTriggered) return;
			
			ResolveCollision(origin, otherCollider.gameObject);
		}

		/// <summary>
		/// Each base handler only logs an error, so a subclass overrides every case it can meet;
		/// ElectricModifier overrides all seven.
		/// </summary>
		protected virtual void OnWallStaticCollision(Projectile origin, GameObject targetCollision)
		{
			Debug.LogError("No wall/static collision defined");
		}

		protected virtual void OnDebrisCollision(Projectile origin, GameObject targetCollision)
		{
			Debug.LogError("No debris collision defined");
		}

		protected virtual void OnArcaneBubbleCollision(Projectile origin, ArcaneBubble arcaneBubble)
		{
			Debug.LogError("No arcane shield collision defined");
		}

		protected virtual void OnPhysicalCollision(Projectile origin, Projectile targetCollision)
		{
			Debug.LogError("No physical collision defined");
		}

		protected virtual void OnElectricCollision(Projectile origin, Projectile targetCollision)
		{
			Debug.LogError("No electric collision defined");
		}

		protected virtual void OnArcaneCollision(Projectile origin, Projectile targetCollision)
		{
			Debug.LogError("No arcane collision defined");
		}

		protected virtual void OnFireCollision(Projectile origin, Projectile targetCollision)
		{
			Debug.LogError("No fire collision defined");
		}

		public void Reset()
		{
			// Has no effect on a modifier from Empty, which stays triggered.
			if (_canReset)
				HasBeenTriggered = false;
		}

		public void Nullify()
		{
			HasBeenTriggered = true;
		}

		/// <summary>
		/// Marks the modifier triggered before removing the projectile immediately.
		/// </summary>
		public void Consume(Projectile origin)
		{
			Nullify();
			origin.RemoveImmediate();
		}
	}
}
