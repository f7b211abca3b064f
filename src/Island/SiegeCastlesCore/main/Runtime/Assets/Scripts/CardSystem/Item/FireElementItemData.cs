/*
 * Defines the fire element: a serialized FireModifier template whose values are copied into a
 * fresh modifier on each read of ElementalModifier. On wall, debris, physical and fire impacts the
 * modifier damages nearby castle rooms at once and nullifies itself. On the next frame it applies
 * an explosion force and consumes the projectile. Damage and force both fall off linearly between
 * a minimum and maximum radius. Electric and arcane projectiles and arcane bubbles only spawn
 * bounce particles, with arcane also nullifying.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles{

	[CreateAssetMenu]
	public class FireElementItemData : ElementItemData {

		[SerializeField]
		FireModifier _fireModifier;
		/// <summary>
		/// Returns a new instance on every read, linked back to this asset through ItemData, so
		/// changes to the returned modifier never touch the serialized _fireModifier.
		/// </summary>
		public override ElementalModifier ElementalModifier => new FireModifier {
			ItemData = this,
			BaseExplosionForce = _fireModifier.BaseExplosionForce,
			ExplosionMinRadius = _fireModifier.ExplosionMinRadius,
			ExplosionMaxRadius = _fireModifier.ExplosionMaxRadius,
			ExplosionLayerMask = _fireModifier.ExplosionLayerMask,
			AoEBaseDamage = _fireModifier.AoEBaseDamage,
			AoEDamageMinRadius = _fireModifier.AoEDamageMinRadius,
			AoEDamageMaxRadius = _fireModifier.AoEDamageMaxRadius,
			AoELayerMask = _fireModifier.AoELayerMask,
			MinimumProjectileImpactTriggerVelocity = _fireModifier.MinimumProjectileImpactTriggerVelocity
		};

		/// <summary>
		/// Reads the serialized template, not any copy made by ElementalModifier.
		/// </summary>
		public float FireDamage => _fireModifier.AoEBaseDamage;

		[System.Serializable]
		public class FireModifier : ElementalModifier {
			
			public float BaseExplosionForce;
			public float ExplosionMinRadius;
			public float ExplosionMaxRadius;
			public LayerMask ExplosionLayerMask;

			public float AoEBaseDamage;
			[Tooltip("AoE Damager - Lower deadzone for radius - anything closer than this is considered as close as the minimum radius")]
			public float AoEDamageMinRadius;
			[Tooltip("AoE Damager - Anything further than this will not be damaged")]
			public float AoEDamageMaxRadius;
			public LayerMask AoELayerMask;

			public float MinimumProjectileImpactTriggerVelocity;

			public override ElementType Type => ElementType.Fire;
			public override float MinProjectileImpactTriggerVelocity => MinimumProjectileImpactTriggerVelocity;

			public override AudioType ActivationAudioEffect => AudioType.SpecialAbilityActivatedFireElemental;

			protected override float CalculateExplosionForce(Vector2 originPosition, Vector2 targetPosition) {

				float distance = Vector2.Distance(originPosition, targetPosition);
				// InverseLerp maps ExplosionMinRadius to 0 and ExplosionMaxRadius to 1, so force
				// is full inside the minimum and zero past the maximum; e.g. min 1, max 5,
				// distance 3 gives 1 - 0.5, half of BaseExplosionForce.
				float clamp = 1 - Mathf.Clamp01(Mathf.InverseLerp(ExplosionMinRadius, ExplosionMaxRadius, distance));

				return BaseExplosionForce * clamp;
			}

			protected override IReadOnlyList<Collider2D> ExplosionSelector(Projectile origin) {

				// Gathers every collider on ExplosionLayerMask within the maximum radius of the
				// projectile, the same radius at which force reaches zero.
				return (Physics2D.OverlapCircleAll(origin.transform.position, ExplosionMaxRadius, ExplosionLayerMask));
			}

			protected override float CalculateAoEDamage(Vector2 originPosition, Vector2 targetPosition) {

				float distance = Vector2.Distance(originPosition, targetPosition);
				// Same falloff as the explosion but with the AoE radii, so AoEBaseDamage applies
				// in full inside AoEDamageMinRadius.
				float clamp = 1 - Mathf.Clamp01(Mathf.InverseLerp(AoEDamageMinRadius, AoEDamageMaxRadius, distance));

				return AoEBaseDamage * clamp;
			}

			protected override List<CastleRoomBase> AoEDamagerSelector(Projectile origin) {

				// Keeps only colliders whose rigidbody carries a CastleRoomBase that is active in
				// the hierarchy; colliders without a rigidbody are dropped.
				return Physics2D.OverlapCircleAll(origin.transform.position, AoEDamageMaxRadius, AoELayerMask)
					.Where(collider => collider != null && collider.attachedRigidbody != null)
					.Select(collider => collider.attachedRigidbody.GetComponent<CastleRoomBase>())
					.Where(room => room != null && room.gameObject.activeInHierarchy)
					.ToList();
			}

			protected override void OnWallStaticCollision(Projectile origin, GameObject targetCollision) {

				SpawnElementalActivationParticles(origin,origin.transform);
				AoEDamage(origin);
				Nullify();
				// Damage is applied this frame; the explosion force and consumption wait one frame
				// in a coroutine run on the projectile itself.
				origin.StartCoroutine(NextFrame(() => {
					Explode(origin);
					Consume(origin);
				}));
			}

			protected override void OnDebrisCollision(Projectile origin, GameObject targetCollision) {

				SpawnElementalActivationParticles(origin,origin.transform);
				AoEDamage(origin);
				Nullify();
				origin.StartCoroutine(NextFrame(() => {
					Explode(origin);
					Consume(origin);
				}));
			}

			protected override void OnArcaneBubbleCollision(Projectile origin, ArcaneBubble arcaneBubble) {

				SpawnElementalBounceParticles(origin.transform);
			}

			protected override void OnPhysicalCollision(Projectile origin, Projectile targetCollision) {

				SpawnElementalActivationParticles(origin,origin.transform);
				AoEDamage(origin);
				Nullify();
				origin.StartCoroutine(NextFrame(() => {
					Explode(origin);
					Consume(origin);
				}));
			}

			protected override void OnElectricCollision(Projectile origin, Projectile targetCollision) {

				SpawnElementalBounceParticles(origin.transform);
			}

			protected override void OnArcaneCollision(Projectile origin, Projectile targetCollision) {

				SpawnElementalBounceParticles(origin.transform);
				Nullify();
			}

			protected override void OnFireCollision(Projectile origin, Projectile targetCollision) {

				SpawnElementalActivationParticles(origin,origin.transform);
				AoEDamage(origin);
				Nullify();
				origin.StartCoroutine(NextFrame(() => {
					Explode(origin);
					Consume(origin);
				}));
				
				SpawnElementalActivationParticles(targetCollision,targetCollision.transform);
				AoEDamage(targetCollision);
				// The other projectile detonates too, centred on its own position; ?. skips
				// nullifying when it carries no modifier.
				targetCollision.ElementalModifier?.Nullify();
				targetCollision.StartCoroutine(NextFrame(() => {
					Explode(targetCollision);
					Consume(targetCollision);
				}));
			}

		}

	}

}
