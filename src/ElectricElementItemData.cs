/*
 * Defines an electric element item whose serialized settings are copied into a fresh modifier each
 * time ElementalModifier is read. When the projectile strikes a castle room directly, Conduct
 * spreads from the impact point through conductive rooms breadth first, then damages and stuns
 * every room it reached. Hits against other projectiles mostly bounce or redirect the projectile
 * without spending its trigger, while an arcane projectile nullifies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
	[CreateAssetMenu]
	public class ElectricElementItemData : ElementItemData
	{	
		[SerializeField]
		private ElectricModifier _electricModifier;
		
		/// <summary>
		/// Each read builds a new instance, so two projectiles sharing this asset never share
		/// HasBeenTriggered, and changes to the returned object leave _electricModifier untouched.
		/// </summary>
		public override ElementalModifier ElementalModifier => new ElectricModifier()
		{
			ItemData = this,
			CooldownStunAdditionInterior = _electricModifier.CooldownStunAdditionInterior,
			CooldownStunAdditionWeapon = _electricModifier.CooldownStunAdditionWeapon,
			BounceForce = _electricModifier.BounceForce,
			ElectricRandomSpeedMultiplier = _electricModifier.ElectricRandomSpeedMultiplier,
			ConductionDamage = _electricModifier.ConductionDamage,
			ConductionRadius = _electricModifier.ConductionRadius,
			ConductionLayerMask = _electricModifier.ConductionLayerMask,
			MinimumProjectileImpactTriggerVelocity = _electricModifier.MinimumProjectileImpactTriggerVelocity
		};

		/// <summary>
		/// Exposes the interior stun value only; the weapon stun value has no accessor here.
		/// </summary>
		public float CooldownStunAddition => _electricModifier.CooldownStunAdditionInterior;
		public float ElectricDamage => _electricModifier.ConductionDamage; // This is used for displaying
		
		[Serializable]
		public class ElectricModifier : ElementalModifier
		{	
			public float CooldownStunAdditionInterior;
			public float CooldownStunAdditionWeapon;
			public float BounceForce;
			public float ElectricRandomSpeedMultiplier;
			
			public float ConductionDamage;
			public float ConductionRadius;
			public LayerMask ConductionLayerMask;

			public float MinimumProjectileImpactTriggerVelocity;

			public override ElementType Type => ElementType.Electric;

			public override float MinProjectileImpactTriggerVelocity => MinimumProjectileImpactTriggerVelocity;

			public override AudioType ActivationAudioEffect => AudioType.SpecialAbilityActivatedLightningElemental;

			private void Conduct(Projectile origin, Vector3 position)
			{
				// The first search is centred on the impact point with no offset and full radius.
				// pending works as a first-in, first-out queue, so rooms are reached in rings
				// outward from the hit. A room can be queued more than once, and the visited check
				// below drops the repeats.
				var pending = FindConductionTargets(position, Vector3.zero, 1);
				var visited = new HashSet<int>();
				var result = new List<CastleRoomBase>();
				while (pending.Count > 0)
				{
					CastleRoomBase current = pending[0];
					
					pending.RemoveAt(0);

					int instanceId = current.gameObject.GetInstanceID();
					if (visited.Contains(instanceId))
					{
						continue;
					}

					visited.Add(instanceId);
					// Non-conductive rooms are still damaged but stop the spread. Rooms other than
					// interiors search from 2.5 units below their centre with half the radius.
					// With ConductionRadius 4, an interior searches 4 around its centre and any
					// other room searches 2 around a point 2.5 lower.
					if (current.ItemData.ElectricConductive)
					{
						Vector3 offset = current.RoomData.RoomBlockType == RoomBlockType.Interior
							? Vector3.zero
							: new Vector3(0f, -2.5f, 0f);
						float radiusMultiplier = current.RoomData.RoomBlockType == RoomBlockType.Interior
							? 1
							: 0.5f;

						IEnumerable<CastleRoomBase> newTargets =
							FindConductionTargets(current.transform.position, offset, radiusMultiplier)
								.Where(room => !visited.Contains(room.gameObject.GetInstanceID()));
						pending.AddRange(newTargets);
					}
					result.Add(current);
				}

				foreach (CastleRoomBase roomContainer in result)
				{
					SpawnElementalActivationParticles(origin, roomContainer.transform);

					BlockMaterial resistanceData = roomContainer.RoomData.BlockMaterial;
					float resistance = roomContainer.ItemData.GetElementalResistance(Type);
					// Room damage scales with ammo mass but weapon damage does not:
					// ConductionDamage 10, resistance 0.5 and AmmoMass 8 take 40 from RoomHP and
					// deal 5 to a mounted weapon.
					roomContainer.RoomHP -= ConductionDamage * resistance * origin.AmmoMass;
					
					// The cast treats a room whose RoomBlockType is TowerTop as a TowerTop; only
					// armed tower tops have their weapon damaged and stunned.
					if (roomContainer.RoomData.RoomBlockType == RoomBlockType.TowerTop
					    && roomContainer.RoomData.ArmStatus != TowerTopArmStatus.NotArmed)
					{
						TowerTop tower = (TowerTop) roomContainer;
						tower.CurrentWeapon?.DealDamage(ConductionDamage * resistance);
						tower.CurrentWeapon?.Stun(CooldownStunAdditionWeapon);
					}

					// Only non-empty interiors are stunned, and they use the interior cooldown
					// addition rather than the weapon one.
					if (roomContainer.RoomData.RoomBlockType == RoomBlockType.Interior
					    && roomContainer.RoomData.RoomInterior != RoomInterior.Empty)
					{
						roomContainer.Interior?.Stun(CooldownStunAdditionInterior);
					}
				}
			}

			/// <summary>
			/// A collider counts only if it has an attached Rigidbody2D carrying a CastleRoomBase
			/// on an active object; an empty list ends the spread from that room.
			/// </summary>
			private List<CastleRoomBase> FindConductionTargets(Vector3 position, Vector3 offset, float radiusMultiplier)
			{
				return Physics2D.OverlapCircleAll(position + offset,
					ConductionRadius * radiusMultiplier,
					ConductionLayerMask)
					.Where(collider => collider != null && collider.attachedRigidbody != null)
					.Select(collider => collider.attachedRigidbody.GetComponent<CastleRoomBase>())
					.Where(room => room != null && room.gameObject.activeInHierarchy)
					.ToList();
			}

			protected override void OnWallStaticCollision(Projectile origin, GameObject targetCollision)
			{
				SpawnElementalActivationParticles(origin, origin.transform);
				// Nullify runs first, so any further collision reported to this modifier returns
				// early until Reset. Conduction starts only if the struck object itself holds a
				// CastleRoomBase; other walls and statics just get particles and audio.
				Nullify();
				if (targetCollision.GetComponent<CastleRoomBase>() != null)
				{
					Conduct(origin, targetCollision.transform.position);
				}
			}

			/// <summary>
			/// Left empty so debris hits do nothing and, unlike the base handler, log no error; the
			/// trigger stays unspent.
			/// </summary>
			protected override void OnDebrisCollision(Projectile origin, GameObject targetCollision)
			{
			}

			protected override void OnArcaneBubbleCollision(Projectile origin, ArcaneBubble arcaneBubble)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				// No-op
			}

			protected override void OnPhysicalCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				BounceBoost(origin, targetCollision.transform, BounceForce);
				// The target is pushed away from the origin as well, so both separate. Neither
				// trigger is spent, so later contacts bounce again.
				BounceBoost(targetCollision, origin.transform, BounceForce);
			}

			protected override void OnElectricCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				var randomDirection = UnityEngine.Random.insideUnitCircle.normalized;
				// Keeps the current speed but picks a random heading, then scales it: speed 10
				// with multiplier 1.5 leaves at 15 in a random direction. The trigger is not
				// spent, so each electric contact redirects again.
				origin.RB2D.velocity = randomDirection 
				                       * origin.RB2D.velocity.magnitude
				                       * ElectricRandomSpeedMultiplier;
			}

			/// <summary>
			/// Spends this projectile's trigger so it can no longer conduct; there is no other
			/// effect.
			/// </summary>
			protected override void OnArcaneCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
			
				// Effect
				Nullify();
			}

			protected override void OnFireCollision(Projectile origin, Projectile targetCollision)
			{
				SpawnElementalBounceParticles(origin.transform);
				
				// Effect
				BounceBoost(origin, targetCollision.transform, BounceForce);
				BounceBoost(targetCollision, origin.transform, BounceForce);
			}
		}
	}
}
