/*
 * Defines an arcane element asset and the modifier that decides what an arcane projectile does
 * when it hits something. The asset keeps a serialized ArcaneModifier as a template, and each read
 * of ElementalModifier copies that template into a new instance tied back to the asset. A hit on a
 * wall, debris or a physical projectile deals distance-scaled area damage, then implodes nearby
 * bodies a frame later. A hit on a bubble shortens the bubble, electric and fire hits only
 * nullify, and two arcane projectiles consume each other and spawn a black hole between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
	[CreateAssetMenu]
	public class ArcaneElementItemData : ElementItemData
	{	
		/// <summary>
		/// Template values edited in the inspector; gameplay works on the copies made by
		/// ElementalModifier, not on this field.
		/// </summary>
		[SerializeField]
		private ArcaneModifier _arcaneModifier;
		
		/// <summary>
		/// Every access allocates a fresh modifier, so a new field added to ArcaneModifier must
		/// also be copied here or the copies will keep its default value.
		/// </summary>
		public override ElementalModifier ElementalModifier => new ArcaneModifier()
		{
			ItemData = this,
			ArcaneBubbleDurationReduction = _arcaneModifier.ArcaneBubbleDurationReduction,
			BaseImplosionForce = _arcaneModifier.BaseImplosionForce,
			ImplosionMinRadius = _arcaneModifier.ImplosionMinRadius,
			ImplosionMaxRadius = _arcaneModifier.ImplosionMaxRadius,
			ImplosionLayerMask = _arcaneModifier.ImplosionLayerMask,
			AoEBaseDamage = _arcaneModifier.AoEBaseDamage,
			AoEDamageMinRadius = _arcaneModifier.AoEDamageMinRadius,
			AoEDamageMaxRadius = _arcaneModifier.AoEDamageMaxRadius,
			AoELayerMask = _arcaneModifier.AoELayerMask,
			MiniVortexItemData = _arcaneModifier.MiniVortexItemData,
			BlackHoleBattleAbilityPrefab = _arcaneModifier.BlackHoleBattleAbilityPrefab,
			MinimumProjectileImpactTriggerVelocity = _arcaneModifier.MinimumProjectileImpactTriggerVelocity
		};

		public float ArcaneBubbleDurationReduction => _arcaneModifier.ArcaneBubbleDurationReduction;
		/// <summary>
		/// Reports the AoE base damage, which is the damage at or inside AoEDamageMinRadius.
		/// </summary>
		public float ArcaneDamage => _arcaneModifier.AoEBaseDamage; // This is used for displaying

		[Serializable]
		public class ArcaneModifier : ElementalModifier
		{
			/// <summary>
			/// Passed as is to ArcaneBubble.ChangeRemainingTime, so the sign decides whether bubble
			/// time goes down or up.
			/// </summary>
			[Tooltip("Use negative number")]
			public float ArcaneBubbleDurationReduction;

			public float BaseImplosionForce;
			public float ImplosionMinRadius;
			public float ImplosionMaxRadius;
			public LayerMask ImplosionLayerMask;
			public float AoEBaseDamage;

			[Tooltip("AoE Damager - Lower deadzone for radius - anything closer than this is considered " +
			         "as close as the minimum radius = max damage")]
			public float AoEDamageMinRadius;

			[Tooltip("AoE Damager - Anything further than this will not be damaged")]
			public float AoEDamageMaxRadius;

			public LayerMask AoELayerMask;

			public BlackHoleItemData MiniVortexItemData;
			public GameObject BlackHoleBattleAbilityPrefab;

			public float MinimumProjectileImpactTriggerVelocity;

			public override ElementType Type => ElementType.Arcane;

			public override float MinProjectileImpactTriggerVelocity => MinimumProjectileImpactTriggerVelocity;

			public override AudioType ActivationAudioEffect => AudioType.SpecialAbilityActivatedArcaneElemental;

			protected override float CalculateImplosionForce(Vector2 originPosition, Vector2 targetPosition)
			{
				float distance = Vector2.Distance(originPosition, targetPosition);
				// InverseLerp maps the min radius to 0 and the max radius to 1, and the result is
				// inverted. For min 1, max 5 and distance 3, t is 0.5, so a base force of 10 gives
				// 5; at 1 or closer it gives 10, and at 5 or beyond it gives 0.
				float normalizedForce = 1 - Mathf.Clamp01(Mathf.InverseLerp(ImplosionMinRadius, ImplosionMaxRadius, distance));
				return BaseImplosionForce * normalizedForce;
			}

			protected override IReadOnlyList<Collider2D> ImplosionSelector(Projectile origin)
			{
				// Collects every collider within the max radius, even though those at the edge
				// receive zero force.
				return Physics2D.OverlapCircleAll(
					origin.transform.position,
					ImplosionMaxRadius,
					ImplosionLayerMask);
			}

			protected override float CalculateAoEDamage(Vector2 originPosition, Vector2 targetPosition)
			{
				float distance = Vector2.Distance(originPosition, targetPosition);
				// Uses the same falloff as the implosion. For min 2, max 6 and distance 4, a base
				// damage of 20 gives 10.
				float normalizedForce = 1 - Mathf.Clamp01(Mathf.InverseLerp(AoEDamageMinRadius, AoEDamageMaxRadius, distance));
				return AoEBaseDamage * normalizedForce;
			}

			protected override List<CastleRoomBase> AoEDamagerSelector(Projectile origin)
			{
				// Maps colliders to rooms through their attached rigidbody and drops inactive
				// rooms. A room with several colliders in range appears once for each collider.
				return Physics2D.OverlapCircleAll(
						origin.transform.position,
						AoEDamageMaxRadius,
						AoELayerMask)
					.Where(collider => collider != null && collider.attachedRigidbody != null)
					.Select(collider => collider.attachedRigidbody.GetComponent<CastleRoomBase>())
					.Where(room => room != null && room.gameObject.activeInHierarchy)
					.ToList();
			}

			protected override void OnWallStaticCollision(Projectile origin, GameObject targetCollision)
			{
				SpawnElementalActivationParticles(origin, origin.transform);
				
				// Effect
				AoEDamage(origin);
				// Damage and nullify happen now, while implode and consume wait for the
				// projectile's coroutine, which runs only while the origin object is still active.
				Nullify();
				origin.StartCoroutine(NextFrame(() =>
				{
					Implode(origin);
					Consume(origin);
				}));
			}

			protected override void OnDebrisCollision(Projectile origin, GameObject targetCollision)
			{
				SpawnElementalActivationParticles(origin, origin.transform);
				
				// Effect
				AoEDamage(origin);
				Nullify();
				origin.StartCoroutine(NextFrame(() =>
				{
					Implode(origin);
					Consume(origin);
				}));
			}

			protected override void OnArcaneBubbleCollision(Projectile origin, ArcaneBubble arcaneBubble)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				arcaneBubble.ChangeRemainingTime(ArcaneBubbleDurationReduction);
				// The projectile is used up without area damage or implosion.
				Consume(origin);
			}

			protected override void OnPhysicalCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalActivationParticles(origin, origin.transform);
				
				// Effect
				AoEDamage(origin);
				Nullify();
				origin.StartCoroutine(NextFrame(() =>
				{
					Implode(origin);
					Consume(origin);
				}));
			}

			/// <summary>
			/// Bounce particles and Nullify only; the projectile is not consumed here, and neither
			/// is it in the fire case.
			/// </summary>
			protected override void OnElectricCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
			
				// Effect
				Nullify();
			}

			protected override void OnArcaneCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				targetCollision.ElementalModifier.Consume(targetCollision);
				// Both projectiles are consumed before the black hole is spawned, so neither deals
				// its own area effect.
				Consume(origin);

				BlackHoleEffect spawnedBlackHole = Instantiate(BlackHoleBattleAbilityPrefab)
					.GetComponent<BlackHoleEffect>();
				spawnedBlackHole.Initialize(MiniVortexItemData);

				// The midpoint of the two projectiles, for example (0,0) and (4,2) give (2,1).
				var position = Vector2.Lerp(origin.transform.position, targetCollision.transform.position, 0.5f);
				spawnedBlackHole.ActivateBlackHole(position);
			}

			protected override void OnFireCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
			
				// Effect
				Nullify();
			}
		}
	}
}
