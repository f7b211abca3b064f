/*
 * Keeps one ParticlePool per visual effect, each set in the Unity Inspector, and hands out pooled
 * particle systems by ParticleType through one long-lived singleton component. Awake first runs
 * the singleton check, then fills a dictionary that pairs each ParticleType with the pool field of
 * the same name plus a Pool suffix. GetParticlePoolObject looks a type up in that dictionary and
 * asks the matching pool for an object, returning null for types with no entry. ClearPools walks
 * the same dictionary and clears each pool whose GameObject still passes Unity's boolean check.
 * Both methods read the dictionary, so they can only run after Awake has built it on this
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
	{
	/// <summary>
	/// Derives from ImmortalSingletonBase, parameterised with itself. Every public ParticlePool
	/// field below is filled in the Inspector and has no effect on lookups until Awake copies its
	/// current value into _particles.
	/// </summary>
	public class ParticleManager : ImmortalSingletonBase< ParticleManager >
		{

#region Ground Hit
	 /// <summary>
	 /// Header only labels this group in the Inspector and has no effect on lookup. The four ground
	 /// pools differ by surface, and each is reached through its matching key; for example,
	 /// ParticleType.GroundHitDirtA01Physical resolves to GroundHitDirtA01PhysicalPool.
	 /// </summary>
	 [Header( "GroundHit" )]
		 public ParticlePool GroundHitGrassA01PhysicalPool;
		 public ParticlePool GroundHitDirtA01PhysicalPool;
		 public ParticlePool GroundHitWinterA01PhysicalPool;
		 public ParticlePool GroundHitAutumnA01PhysicalPool;
#endregion

#region Projectile Hit Particle Systems
		/// <summary>
		/// Space only adds a gap above this Inspector group. There are four pools, one per
		/// projectile kind in the field names, each registered under the ParticleType that drops
		/// the Pool suffix.
		/// </summary>
		[Space]
		[Header( "ProjectileHit" )]
		public ParticlePool ProjectileHitCatapultRockPhysicalPool;
		public ParticlePool ProjectileHitBallistaBoltPhysicalPool;
		public ParticlePool ProjectileHitTrebuchetRockPhysicalPool;
		public ParticlePool ProjectileHitCannonballPhysicalPool;
#endregion

#region Projectile Fired Particle Systems
		/// <summary>
		/// There are seven pools in this group. The cannon alone has three of them (main, fuse and
		/// fuse smoke), so each of those is fetched with its own ParticleType and its own
		/// GetParticlePoolObject call, and each returns a separate pooled object.
		/// </summary>
		[Space]
		[Header( "ProjectileFired" )]
		public ParticlePool ProjectileFiredCatapultA01PhysicalPool;
		public ParticlePool ProjectileFiredBallistaA01PhysicalPool;
		public ParticlePool ProjectileFiredTrebuchetA01PhysicalPool;
		public ParticlePool ProjectileFiredCannonA01PhysicalPool;
		/// <summary>
		/// The fuse and fuse-smoke pools are independent of ProjectileFiredCannonA01PhysicalPool.
		/// Fetching one of them does not draw anything from the other two.
		/// </summary>
		public ParticlePool ProjectileFiredCannonFuseA01PhysicalPool;
		public ParticlePool ProjectileFiredCannonFuseSmokeA01PhysicalPool;
		public ParticlePool ProjectileFiredOilVaseA01PhysicalPool;
#endregion

#region Wall Hit Particle Systems
		/// <summary>
		/// There are twenty pools, laid out as four materials (Wood, Stone, Iron, Crystal) times
		/// five variants A to E. The same grid repeats in WallDestroyed, RoofTileHit,
		/// RoofTileDestroyed and DebrisDestroyed, so a new material or variant needs one field and
		/// one matching Add line in Awake for each grid that should have it.
		/// </summary>
		[Space]
		[Header( "WallHit" )]
		public ParticlePool WallHitWoodA01PhysicalPool;
		public ParticlePool WallHitWoodB01PhysicalPool;
		public ParticlePool WallHitWoodC01PhysicalPool;
		public ParticlePool WallHitWoodD01PhysicalPool;
		public ParticlePool WallHitWoodE01PhysicalPool;
		public ParticlePool WallHitStoneA01PhysicalPool;
		public ParticlePool WallHitStoneB01PhysicalPool;
		public ParticlePool WallHitStoneC01PhysicalPool;
		public ParticlePool WallHitStoneD01PhysicalPool;
		public ParticlePool WallHitStoneE01PhysicalPool;
		public ParticlePool WallHitIronA01PhysicalPool;
		public ParticlePool WallHitIronB01PhysicalPool;
		public ParticlePool WallHitIronC01PhysicalPool;
		public ParticlePool WallHitIronD01PhysicalPool;
		public ParticlePool WallHitIronE01PhysicalPool;
		public ParticlePool WallHitCrystalA01PhysicalPool;
		public ParticlePool WallHitCrystalB01PhysicalPool;
		public ParticlePool WallHitCrystalC01PhysicalPool;
		public ParticlePool WallHitCrystalD01PhysicalPool;
		public ParticlePool WallHitCrystalE01PhysicalPool;
#endregion

#region Wall Destroyed Particle Systems
		/// <summary>
		/// This group follows the same four-by-five grid as WallHit but uses separate fields and
		/// keys. For example, ParticleType.WallDestroyedIronD01Physical resolves to
		/// WallDestroyedIronD01PhysicalPool, while WallHitIronD01Physical resolves to a different
		/// pool, even though the material and letter match.
		/// </summary>
		[Space]
		[Header( "WallDestroyed" )]
		public ParticlePool WallDestroyedWoodA01PhysicalPool;
		public ParticlePool WallDestroyedWoodB01PhysicalPool;
		public ParticlePool WallDestroyedWoodC01PhysicalPool;
		public ParticlePool WallDestroyedWoodD01PhysicalPool;
		public ParticlePool WallDestroyedWoodE01PhysicalPool;
		public ParticlePool WallDestroyedStoneA01PhysicalPool;
		public ParticlePool WallDestroyedStoneB01PhysicalPool;
		public ParticlePool WallDestroyedStoneC01PhysicalPool;
		public ParticlePool WallDestroyedStoneD01PhysicalPool;
		public ParticlePool WallDestroyedStoneE01PhysicalPool;
		public ParticlePool WallDestroyedIronA01PhysicalPool;
		public ParticlePool WallDestroyedIronB01PhysicalPool;
		public ParticlePool WallDestroyedIronC01PhysicalPool;
		public ParticlePool WallDestroyedIronD01PhysicalPool;
		public ParticlePool WallDestroyedIronE01PhysicalPool;
		public ParticlePool WallDestroyedCrystalA01PhysicalPool;
		public ParticlePool WallDestroyedCrystalB01PhysicalPool;
		public ParticlePool WallDestroyedCrystalC01PhysicalPool;
		public ParticlePool WallDestroyedCrystalD01PhysicalPool;
		public ParticlePool WallDestroyedCrystalE01PhysicalPool;
#endregion

#region Roof Tile Hit Particle Systems
		/// <summary>
		/// This is the four-material, five-variant grid again, under RoofTileHit names. A lookup
		/// for ParticleType.RoofTileHitStoneA01Physical lands on RoofTileHitStoneA01PhysicalPool
		/// and on no wall pool.
		/// </summary>
		[Space]
		[Header( "RoofTileHit" )]
		public ParticlePool RoofTileHitWoodA01PhysicalPool;
		public ParticlePool RoofTileHitWoodB01PhysicalPool;
		public ParticlePool RoofTileHitWoodC01PhysicalPool;
		public ParticlePool RoofTileHitWoodD01PhysicalPool;
		public ParticlePool RoofTileHitWoodE01PhysicalPool;
		public ParticlePool RoofTileHitStoneA01PhysicalPool;
		public ParticlePool RoofTileHitStoneB01PhysicalPool;
		public ParticlePool RoofTileHitStoneC01PhysicalPool;
		public ParticlePool RoofTileHitStoneD01PhysicalPool;
		public ParticlePool RoofTileHitStoneE01PhysicalPool;
		public ParticlePool RoofTileHitIronA01PhysicalPool;
		public ParticlePool RoofTileHitIronB01PhysicalPool;
		public ParticlePool RoofTileHitIronC01PhysicalPool;
		public ParticlePool RoofTileHitIronD01PhysicalPool;
		public ParticlePool RoofTileHitIronE01PhysicalPool;
		public ParticlePool RoofTileHitCrystalA01PhysicalPool;
		public ParticlePool RoofTileHitCrystalB01PhysicalPool;
		public ParticlePool RoofTileHitCrystalC01PhysicalPool;
		public ParticlePool RoofTileHitCrystalD01PhysicalPool;
		public ParticlePool RoofTileHitCrystalE01PhysicalPool;
#endregion

#region Roof Tile Destroyed Particle Systems
		/// <summary>
		/// This group repeats the grid for roof tile destruction. The key pattern is
		/// RoofTileDestroyed plus material, variant letter, 01 and Physical, and the field adds
		/// Pool to that key.
		/// </summary>
		[Space]
		[Header( "RoofTileDestroyed" )]
		public ParticlePool RoofTileDestroyedWoodA01PhysicalPool;
		public ParticlePool RoofTileDestroyedWoodB01PhysicalPool;
		public ParticlePool RoofTileDestroyedWoodC01PhysicalPool;
		public ParticlePool RoofTileDestroyedWoodD01PhysicalPool;
		public ParticlePool RoofTileDestroyedWoodE01PhysicalPool;
		public ParticlePool RoofTileDestroyedStoneA01PhysicalPool;
		public ParticlePool RoofTileDestroyedStoneB01PhysicalPool;
		public ParticlePool RoofTileDestroyedStoneC01PhysicalPool;
		public ParticlePool RoofTileDestroyedStoneD01PhysicalPool;
		public ParticlePool RoofTileDestroyedStoneE01PhysicalPool;
		public ParticlePool RoofTileDestroyedIronA01PhysicalPool;
		public ParticlePool RoofTileDestroyedIronB01PhysicalPool;
		public ParticlePool RoofTileDestroyedIronC01PhysicalPool;
		public ParticlePool RoofTileDestroyedIronD01PhysicalPool;
		public ParticlePool RoofTileDestroyedIronE01PhysicalPool;
		public ParticlePool RoofTileDestroyedCrystalA01PhysicalPool;
		public ParticlePool RoofTileDestroyedCrystalB01PhysicalPool;
		public ParticlePool RoofTileDestroyedCrystalC01PhysicalPool;
		public ParticlePool RoofTileDestroyedCrystalD01PhysicalPool;
		public ParticlePool RoofTileDestroyedCrystalE01PhysicalPool;
		#endregion

#region SiegeWeapon Hit Particle Systems
		/// <summary>
		/// There are twenty pools. Catapult, ballista and trebuchet each have a wood entry with no
		/// T suffix plus T2, T3 and T4. The cannon has that same set twice, once for Wood and once
		/// for Metal. For example, SiegeWeaponHitCannonMetalT3A01PhysicalPool is the metal cannon's
		/// T3 entry.
		/// </summary>
		[Space]
		[Header( "SiegeWeaponHit" )]
		public ParticlePool SiegeWeaponHitCatapultWoodA01PhysicalPool;
		public ParticlePool SiegeWeaponHitCatapultWoodT2A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCatapultWoodT3A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCatapultWoodT4A01PhysicalPool;
		public ParticlePool SiegeWeaponHitBallistaWoodA01PhysicalPool;
		public ParticlePool SiegeWeaponHitBallistaWoodT2A01PhysicalPool;
		public ParticlePool SiegeWeaponHitBallistaWoodT3A01PhysicalPool;
		public ParticlePool SiegeWeaponHitBallistaWoodT4A01PhysicalPool;
		public ParticlePool SiegeWeaponHitTrebuchetWoodA01PhysicalPool;
		public ParticlePool SiegeWeaponHitTrebuchetWoodT2A01PhysicalPool;
		public ParticlePool SiegeWeaponHitTrebuchetWoodT3A01PhysicalPool;
		public ParticlePool SiegeWeaponHitTrebuchetWoodT4A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonWoodA01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonWoodT2A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonWoodT3A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonWoodT4A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonMetalA01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonMetalT2A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonMetalT3A01PhysicalPool;
		public ParticlePool SiegeWeaponHitCannonMetalT4A01PhysicalPool;
#endregion

#region SiegeWeapon Destroyed Particle Systems
		/// <summary>
		/// There are sixteen pools: four weapons, each with an unsuffixed entry plus T2, T3 and T4.
		/// Unlike the hit group above, there is no material split here, so the cannon has only one
		/// set of four.
		/// </summary>
		[Space]
		[Header( "SiegeWeaponDestroyed" )]
		public ParticlePool SiegeWeaponDestroyedCatapultA01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCatapultT2A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCatapultT3A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCatapultT4A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedBallistaA01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedBallistaT2A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedBallistaT3A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedBallistaT4A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedTrebuchetA01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedTrebuchetT2A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedTrebuchetT3A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedTrebuchetT4A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCannonA01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCannonT2A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCannonT3A01PhysicalPool;
		public ParticlePool SiegeWeaponDestroyedCannonT4A01PhysicalPool;
#endregion

#region Gate Hit
		/// <summary>
		/// There is a single pool here, so the only gate hit type registered is
		/// ParticleType.GateHitWoodA01Physical.
		/// </summary>
		[Space]
		[Header( "GateHit" )]
		public ParticlePool GateHitWoodA01PhysicalPool;
#endregion

#region Gate Destroyed
		/// <summary>
		/// There is one pool, registered under ParticleType.GateDestroyedWoodA01Physical and under
		/// no other gate destruction key.
		/// </summary>
		[Space]
		[Header( "GateDestroyed" )]
		public ParticlePool GateDestroyedWoodA01PhysicalPool;
#endregion

#region Special Ability Hit
		/// <summary>
		/// There are four pools for the same shield, split by kind: Physical, Arcane, Electric and
		/// Fire. Only the first ends in PhysicalPool. In the others the kind name takes that place,
		/// and their keys drop just the trailing Pool.
		/// </summary>
		[Space]
		[Header( "SpecialAbilitiesHit" )]
		public ParticlePool SpecialAbilityHitArcaneShieldA01PhysicalPool;
		public ParticlePool SpecialAbilityHitArcaneShieldA01ArcanePool;
		public ParticlePool SpecialAbilityHitArcaneShieldA01ElectricPool;
		public ParticlePool SpecialAbilityHitArcaneShieldA01FirePool;

#endregion

#region Special Ability Activated
		/// <summary>
		/// There are four pools, and their keys carry no Physical suffix. For example,
		/// ParticleType.SpecialAbilityActivatedElectricStrikeA01 pairs with
		/// SpecialAbilityActivatedElectricStrikeA01Pool.
		/// </summary>
		[Space]
		[Header( "SpecialAbilitiesActivated" )]
		public ParticlePool SpecialAbilityActivatedArcaneExplosionA01Pool;
		public ParticlePool SpecialAbilityActivatedArcaneImplosionA01Pool;
		public ParticlePool SpecialAbilityActivatedElectricStrikeA01Pool;
		public ParticlePool SpecialAbilityActivatedFireExplosionA01Pool;

#endregion

#region Special Ability Destroyed
		/// <summary>
		/// This is the only pool in this group. Awake registers it before the Activated group,
		/// although it is declared after that group here.
		/// </summary>
		[Space]
		[Header( "SpecialAbilitiesDestroyed" )]
		public ParticlePool SpecialAbilityDestroyedArcaneShieldA01Pool;
#endregion

#region Special Ability Trail VFX
		/// <summary>
		/// There are twelve pools: four weapons (Ballista, Cannon, Catapult, Trebuchet) times three
		/// elements (Arcane, Electric, Fire). For example, a fire trail for a catapult comes from
		/// SpecialAbilityVFXCatapultFireA01Pool through
		/// ParticleType.SpecialAbilityVFXCatapultFireA01.
		/// </summary>
		[Space]
		[Header( "SpecialAbilitiesTrailVFX" )]
		public ParticlePool SpecialAbilityVFXBallistaArcaneA01Pool;
		public ParticlePool SpecialAbilityVFXBallistaElectricA01Pool;
		public ParticlePool SpecialAbilityVFXBallistaFireA01Pool;
		public ParticlePool SpecialAbilityVFXCannonArcaneA01Pool;
		public ParticlePool SpecialAbilityVFXCannonElectricA01Pool;
		public ParticlePool SpecialAbilityVFXCannonFireA01Pool;
		public ParticlePool SpecialAbilityVFXCatapultArcaneA01Pool;
		public ParticlePool SpecialAbilityVFXCatapultElectricA01Pool;
		public ParticlePool SpecialAbilityVFXCatapultFireA01Pool;
		public ParticlePool SpecialAbilityVFXTrebuchetArcaneA01Pool;
		public ParticlePool SpecialAbilityVFXTrebuchetElectricA01Pool;
		public ParticlePool SpecialAbilityVFXTrebuchetFireA01Pool;

#endregion

#region Character Spawn
		/// <summary>
		/// There are nine pools: three character kinds (Footman, Pikeman, Archer) times Tier1 to
		/// Tier3. The keys name the tier in full, as Tier1, rather than the T2-style suffix used
		/// for siege weapons.
		/// </summary>
		[Space]
		[Header( "CharacterSpawn" )]
		public ParticlePool CharacterSpawnFootmanTier1A01Pool;
		public ParticlePool CharacterSpawnFootmanTier2A01Pool;
		public ParticlePool CharacterSpawnFootmanTier3A01Pool;
		public ParticlePool CharacterSpawnPikemanTier1A01Pool;
		public ParticlePool CharacterSpawnPikemanTier2A01Pool;
		public ParticlePool CharacterSpawnPikemanTier3A01Pool;
		public ParticlePool CharacterSpawnArcherTier1A01Pool;
		public ParticlePool CharacterSpawnArcherTier2A01Pool;
		public ParticlePool CharacterSpawnArcherTier3A01Pool;
#endregion

#region Character Hit
		/// <summary>
		/// From this group down, groups use Header without Space. Only one pool exists here, so
		/// ParticleType.CharacterHitFootmanTier1A01Physical is the only character hit type with an
		/// entry, and any other type gets null from GetParticlePoolObject.
		/// </summary>
		[Header( "CharacterHit" )]
		public ParticlePool CharacterHitFootmanTier1A01PhysicalPool;
#endregion

#region Character Hurt
		/// <summary>
		/// Like the hit group, this holds a single Footman Tier1 pool. Every other character hurt
		/// type therefore has no dictionary entry.
		/// </summary>
		[Header( "CharacterHurt" )]
		public ParticlePool CharacterHurtFootmanTier1A01PhysicalPool;
#endregion

#region Character Destroyed
	 /// <summary>
	 /// There are nine pools, mirroring the Character Spawn grid of three kinds by three tiers. The
	 /// keys end in Physical, which the spawn keys do not.
	 /// </summary>
	 [Header( "CharacterDestroyed" )]
		public ParticlePool CharacterDestroyedFootmanTier1A01PhysicalPool;
		public ParticlePool CharacterDestroyedFootmanTier2A01PhysicalPool;
		public ParticlePool CharacterDestroyedFootmanTier3A01PhysicalPool;
		public ParticlePool CharacterDestroyedPikemanTier1A01PhysicalPool;
		public ParticlePool CharacterDestroyedPikemanTier2A01PhysicalPool;
		public ParticlePool CharacterDestroyedPikemanTier3A01PhysicalPool;
		public ParticlePool CharacterDestroyedArcherTier1A01PhysicalPool;
		public ParticlePool CharacterDestroyedArcherTier2A01PhysicalPool;
		public ParticlePool CharacterDestroyedArcherTier3A01PhysicalPool;
 #endregion

#region Debris Destroyed
	 /// <summary>
	 /// This is the same four-material, five-variant grid as the wall and roof groups, under
	 /// DebrisDestroyed names, with each key ending in Physical.
	 /// </summary>
	 [Header( "DebrisDestroyed" )]
		 public ParticlePool DebrisDestroyedWoodA01PhysicalPool;
		 public ParticlePool DebrisDestroyedWoodB01PhysicalPool;
		 public ParticlePool DebrisDestroyedWoodC01PhysicalPool;
		 public ParticlePool DebrisDestroyedWoodD01PhysicalPool;
		 public ParticlePool DebrisDestroyedWoodE01PhysicalPool;
		 public ParticlePool DebrisDestroyedStoneA01PhysicalPool;
		 public ParticlePool DebrisDestroyedStoneB01PhysicalPool;
		 public ParticlePool DebrisDestroyedStoneC01PhysicalPool;
		 public ParticlePool DebrisDestroyedStoneD01PhysicalPool;
		 public ParticlePool DebrisDestroyedStoneE01PhysicalPool;
		 public ParticlePool DebrisDestroyedIronA01PhysicalPool;
		 public ParticlePool DebrisDestroyedIronB01PhysicalPool;
		 public ParticlePool DebrisDestroyedIronC01PhysicalPool;
		 public ParticlePool DebrisDestroyedIronD01PhysicalPool;
		 public ParticlePool DebrisDestroyedIronE01PhysicalPool;
		 public ParticlePool DebrisDestroyedCrystalA01PhysicalPool;
		 public ParticlePool DebrisDestroyedCrystalB01PhysicalPool;
		 public ParticlePool DebrisDestroyedCrystalC01PhysicalPool;
		 public ParticlePool DebrisDestroyedCrystalD01PhysicalPool;
		 public ParticlePool DebrisDestroyedCrystalE01PhysicalPool;
 #endregion

#region Debris Destroyed Projectile
	 /// <summary>
	 /// There are four pools, one per projectile debris kind (Rock, Ballista, Cannonball,
	 /// HotLiquid). They are separate from the ProjectileHit pools even where the projectile
	 /// matches.
	 /// </summary>
	 [Header( "DebrisDestroyedProjectile" )]
		 public ParticlePool DebrisDestroyedProjectileRockA01PhysicalPool;
		 public ParticlePool DebrisDestroyedProjectileBallistaA01PhysicalPool;
		 public ParticlePool DebrisDestroyedProjectileCannonballA01PhysicalPool;
		 public ParticlePool DebrisDestroyedProjectileHotLiquidA01PhysicalPool;
 #endregion

#region Building Wall Construct
	 /// <summary>
	 /// There are seven pools. Wood, Stone and Iron each have an A and a B variant, while Crystal
	 /// has only A. The Deconstruct group below has exactly the same seven slots.
	 /// </summary>
	 [Header( "BuildingWallConstruct" )]
		public ParticlePool BuildingWallConstructWoodA01Pool;
		public ParticlePool BuildingWallConstructWoodB01Pool;
		public ParticlePool BuildingWallConstructStoneA01Pool;
		public ParticlePool BuildingWallConstructStoneB01Pool;
		public ParticlePool BuildingWallConstructIronA01Pool;
		public ParticlePool BuildingWallConstructIronB01Pool;
		public ParticlePool BuildingWallConstructCrystalA01Pool;
		#endregion

#region Building Wall Deconstruct
	 /// <summary>
	 /// This group mirrors the Construct slots one for one: two variants each for Wood, Stone and
	 /// Iron, and one for Crystal.
	 /// </summary>
	 [Header( "BuildingWallDeconstruct" )]
		 public ParticlePool BuildingWallDeconstructWoodA01Pool;
		 public ParticlePool BuildingWallDeconstructWoodB01Pool;
		 public ParticlePool BuildingWallDeconstructStoneA01Pool;
		 public ParticlePool BuildingWallDeconstructStoneB01Pool;
		 public ParticlePool BuildingWallDeconstructIronA01Pool;
		 public ParticlePool BuildingWallDeconstructIronB01Pool;
		 public ParticlePool BuildingWallDeconstructCrystalA01Pool;
		#endregion

#region Building Room Construct
	 /// <summary>
	 /// There are five pools. Pikeman has three numbered entries, A01 to A03, while Garrison and
	 /// ArcaneShield have one each.
	 /// </summary>
	 [Header( "BuildingRoomConstruct" )]
		 public ParticlePool BuildingRoomConstructGarrisonA01Pool;
		 public ParticlePool BuildingRoomConstructArcaneShieldA01Pool;
		 public ParticlePool BuildingRoomConstructPikemanA01Pool;
		 public ParticlePool BuildingRoomConstructPikemanA02Pool;
		 public ParticlePool BuildingRoomConstructPikemanA03Pool;
#endregion

#region Building Room Deconstruct
	 /// <summary>
	 /// There are three pools. Pikeman has only A01 here, unlike the three Pikeman entries in the
	 /// Construct group.
	 /// </summary>
	 [Header( "BuildingRoomDeconstruct" )]
		 public ParticlePool BuildingRoomDeconstructGarrisonA01Pool;
		 public ParticlePool BuildingRoomDeconstructArcaneShieldA01Pool;
		public ParticlePool BuildingRoomDeconstructPikemanA01Pool;
		#endregion

#region Building Tower Construct
	 /// <summary>
	 /// There are four pools, one per tower weapon. Each key is the field name without Pool, for
	 /// example ParticleType.BuildingTowerConstructCannonA01.
	 /// </summary>
	 [Header( "BuildingTowerConstruct" )]
		 public ParticlePool BuildingTowerConstructCatapultA01Pool;
		 public ParticlePool BuildingTowerConstructBallistaA01Pool;
		 public ParticlePool BuildingTowerConstructTrebuchetA01Pool;
		 public ParticlePool BuildingTowerConstructCannonA01Pool;
		#endregion

#region Building Tower Deconstruct
	 /// <summary>
	 /// This group mirrors the Tower Construct group, with one pool per weapon and matching key
	 /// names.
	 /// </summary>
	 [Header( "BuildingTowerDeconstruct" )]
		 public ParticlePool BuildingTowerDeconstructCatapultA01Pool;
		 public ParticlePool BuildingTowerDeconstructBallistaA01Pool;
		 public ParticlePool BuildingTowerDeconstructTrebuchetA01Pool;
		 public ParticlePool BuildingTowerDeconstructCannonA01Pool;
		#endregion

#region Building Decorations Construct
	 /// <summary>
	 /// There is one statue pool, registered under
	 /// ParticleType.BuildingDecorationsConstructStatueA01.
	 /// </summary>
	 [Header( "BuildingDecorationsConstruct" )]
		 public ParticlePool BuildingDecorationsConstructStatueA01Pool;
		#endregion

#region Building Decorations Deconstruct
	 /// <summary>
	 /// There is one statue pool for the reverse action, registered under
	 /// ParticleType.BuildingDecorationsDeconstructStatueA01.
	 /// </summary>
	 [Header( "BuildingDecorationsDeconstruct" )]
		 public ParticlePool BuildingDecorationsDeconstructStatueA01Pool;
		#endregion

#region Elemental Ability Active
	 /// <summary>
	 /// The key here has neither an A01 nor a Physical part:
	 /// ParticleType.ElementalEffectActiveHotLiquid pairs with ElementalEffectActiveHotLiquidPool.
	 /// </summary>
	 [Header( "ElementalEffectActive" )]
		 public ParticlePool ElementalEffectActiveHotLiquidPool;
		#endregion
		
		/// <summary>
		/// Built once in Awake and only read after that. It stays null on an instance whose
		/// singleton check fails. Values are the pool references as they stood when Awake ran, so
		/// assigning a different pool to a public field later does not change what lookups return.
		/// </summary>
		private Dictionary<ParticleType, ParticlePool> _particles;


		/// <summary>
		/// Unity calls Awake when the component loads, before Start. The singleton check comes
		/// first, so only an instance that passes it allocates the dictionary and registers pools.
		/// </summary>
		void Awake()
			{
			if ( !InitializeSingleton(this) )
			    {
			    // Returning here leaves _particles unset on this instance. GetParticlePoolObject
			    // and ClearPools both depend on it being built.
			    return;
			    }

			// Create the particle system dictionary
			_particles = new Dictionary< ParticleType, ParticlePool >();

#region Ground Hit
		  // Dictionary.Add throws ArgumentException when the key is already present, so each
		  // ParticleType may be added only once. A repeated key stops Awake at that line, and
		  // every group after it stays unregistered, so their lookups return null.
		  _particles.Add(ParticleType.GroundHitGrassA01Physical, GroundHitGrassA01PhysicalPool);
		  _particles.Add(ParticleType.GroundHitDirtA01Physical, GroundHitDirtA01PhysicalPool);
		  _particles.Add(ParticleType.GroundHitWinterA01Physical, GroundHitWinterA01PhysicalPool);
		  _particles.Add(ParticleType.GroundHitAutumnA01Physical, GroundHitAutumnA01PhysicalPool);
#endregion

#region ProjectileHit
			// Enum keys compare by underlying value, so two ParticleType names that share a value
			// count as the same key in this dictionary. The order of registration does not matter,
			// because only each key-to-field pairing is used.
			_particles.Add(ParticleType.ProjectileHitCatapultRockPhysical, ProjectileHitCatapultRockPhysicalPool);
			_particles.Add(ParticleType.ProjectileHitBallistaBoltPhysical, ProjectileHitBallistaBoltPhysicalPool);
			_particles.Add(ParticleType.ProjectileHitTrebuchetRockPhysical, ProjectileHitTrebuchetRockPhysicalPool);
			_particles.Add(ParticleType.ProjectileHitCannonballPhysical, ProjectileHitCannonballPhysicalPool);
#endregion

#region Projectile Fired
			// Each of the three cannon entries gets its own key and pool. Removing one of these
			// lines makes that one type unavailable without affecting the other two.
			_particles.Add(ParticleType.ProjectileFiredCatapultA01Physical, ProjectileFiredCatapultA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredBallistaA01Physical, ProjectileFiredBallistaA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredTrebuchetA01Physical, ProjectileFiredTrebuchetA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredCannonA01Physical, ProjectileFiredCannonA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredCannonFuseA01Physical, ProjectileFiredCannonFuseA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredCannonFuseSmokeA01Physical, ProjectileFiredCannonFuseSmokeA01PhysicalPool);
			_particles.Add(ParticleType.ProjectileFiredOilVaseA01Physical, ProjectileFiredOilVaseA01PhysicalPool);
#endregion

#region WallHit
			// Trace: GetParticlePoolObject(ParticleType.WallHitCrystalB01Physical) finds the entry
			// added a few lines below. It then returns the result of
			// WallHitCrystalB01PhysicalPool.GetPooledObject().
			_particles.Add(ParticleType.WallHitWoodA01Physical, WallHitWoodA01PhysicalPool);
			_particles.Add(ParticleType.WallHitWoodB01Physical, WallHitWoodB01PhysicalPool);
			_particles.Add(ParticleType.WallHitWoodC01Physical, WallHitWoodC01PhysicalPool);
			_particles.Add(ParticleType.WallHitWoodD01Physical, WallHitWoodD01PhysicalPool);
			_particles.Add(ParticleType.WallHitWoodE01Physical, WallHitWoodE01PhysicalPool);
			_particles.Add(ParticleType.WallHitStoneA01Physical, WallHitStoneA01PhysicalPool);
			_particles.Add(ParticleType.WallHitStoneB01Physical, WallHitStoneB01PhysicalPool);
			_particles.Add(ParticleType.WallHitStoneC01Physical, WallHitStoneC01PhysicalPool);
			_particles.Add(ParticleType.WallHitStoneD01Physical, WallHitStoneD01PhysicalPool);
			_particles.Add(ParticleType.WallHitStoneE01Physical, WallHitStoneE01PhysicalPool);
			_particles.Add(ParticleType.WallHitIronA01Physical, WallHitIronA01PhysicalPool);
			_particles.Add(ParticleType.WallHitIronB01Physical, WallHitIronB01PhysicalPool);
			_particles.Add(ParticleType.WallHitIronC01Physical, WallHitIronC01PhysicalPool);
			_particles.Add(ParticleType.WallHitIronD01Physical, WallHitIronD01PhysicalPool);
			_particles.Add(ParticleType.WallHitIronE01Physical, WallHitIronE01PhysicalPool);
			_particles.Add(ParticleType.WallHitCrystalA01Physical, WallHitCrystalA01PhysicalPool);
			_particles.Add(ParticleType.WallHitCrystalB01Physical, WallHitCrystalB01PhysicalPool);
			_particles.Add(ParticleType.WallHitCrystalC01Physical, WallHitCrystalC01PhysicalPool);
			_particles.Add(ParticleType.WallHitCrystalD01Physical, WallHitCrystalD01PhysicalPool);
			_particles.Add(ParticleType.WallHitCrystalE01Physical, WallHitCrystalE01PhysicalPool);
#endregion

#region Wall Destroyed
			// These twenty lines pair one-to-one with the WallDestroyed fields. A field declared
			// above but missing here would be visible in the Inspector but unreachable through
			// GetParticlePoolObject.
			_particles.Add(ParticleType.WallDestroyedWoodA01Physical, WallDestroyedWoodA01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedWoodB01Physical, WallDestroyedWoodB01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedWoodC01Physical, WallDestroyedWoodC01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedWoodD01Physical, WallDestroyedWoodD01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedWoodE01Physical, WallDestroyedWoodE01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedStoneA01Physical, WallDestroyedStoneA01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedStoneB01Physical, WallDestroyedStoneB01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedStoneC01Physical, WallDestroyedStoneC01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedStoneD01Physical, WallDestroyedStoneD01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedStoneE01Physical, WallDestroyedStoneE01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedIronA01Physical, WallDestroyedIronA01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedIronB01Physical, WallDestroyedIronB01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedIronC01Physical, WallDestroyedIronC01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedIronD01Physical, WallDestroyedIronD01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedIronE01Physical, WallDestroyedIronE01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedCrystalA01Physical, WallDestroyedCrystalA01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedCrystalB01Physical, WallDestroyedCrystalB01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedCrystalC01Physical, WallDestroyedCrystalC01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedCrystalD01Physical, WallDestroyedCrystalD01PhysicalPool);
			_particles.Add(ParticleType.WallDestroyedCrystalE01Physical, WallDestroyedCrystalE01PhysicalPool);
#endregion

#region Roof Tile Hit
			// Roof tile keys reuse the material and variant letters of the wall grid. Each is
			// still its own entry with its own pool field.
			_particles.Add(ParticleType.RoofTileHitWoodA01Physical, RoofTileHitWoodA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitWoodB01Physical, RoofTileHitWoodB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitWoodC01Physical, RoofTileHitWoodC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitWoodD01Physical, RoofTileHitWoodD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitWoodE01Physical, RoofTileHitWoodE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitStoneA01Physical, RoofTileHitStoneA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitStoneB01Physical, RoofTileHitStoneB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitStoneC01Physical, RoofTileHitStoneC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitStoneD01Physical, RoofTileHitStoneD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitStoneE01Physical, RoofTileHitStoneE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitIronA01Physical, RoofTileHitIronA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitIronB01Physical, RoofTileHitIronB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitIronC01Physical, RoofTileHitIronC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitIronD01Physical, RoofTileHitIronD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitIronE01Physical, RoofTileHitIronE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitCrystalA01Physical, RoofTileHitCrystalA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitCrystalB01Physical, RoofTileHitCrystalB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitCrystalC01Physical, RoofTileHitCrystalC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitCrystalD01Physical, RoofTileHitCrystalD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileHitCrystalE01Physical, RoofTileHitCrystalE01PhysicalPool);
#endregion

#region Roof Tile Destroyed
			// These are the last of the three wall and roof grids. With WallHit, WallDestroyed and
			// RoofTileHit they make four grids of twenty entries each.
			_particles.Add(ParticleType.RoofTileDestroyedWoodA01Physical, RoofTileDestroyedWoodA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedWoodB01Physical, RoofTileDestroyedWoodB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedWoodC01Physical, RoofTileDestroyedWoodC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedWoodD01Physical, RoofTileDestroyedWoodD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedWoodE01Physical, RoofTileDestroyedWoodE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedStoneA01Physical, RoofTileDestroyedStoneA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedStoneB01Physical, RoofTileDestroyedStoneB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedStoneC01Physical, RoofTileDestroyedStoneC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedStoneD01Physical, RoofTileDestroyedStoneD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedStoneE01Physical, RoofTileDestroyedStoneE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedIronA01Physical, RoofTileDestroyedIronA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedIronB01Physical, RoofTileDestroyedIronB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedIronC01Physical, RoofTileDestroyedIronC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedIronD01Physical, RoofTileDestroyedIronD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedIronE01Physical, RoofTileDestroyedIronE01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedCrystalA01Physical, RoofTileDestroyedCrystalA01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedCrystalB01Physical, RoofTileDestroyedCrystalB01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedCrystalC01Physical, RoofTileDestroyedCrystalC01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedCrystalD01Physical, RoofTileDestroyedCrystalD01PhysicalPool);
			_particles.Add(ParticleType.RoofTileDestroyedCrystalE01Physical, RoofTileDestroyedCrystalE01PhysicalPool);
#endregion

#region SiegeWeaponHit
			// The unsuffixed entries come before T2, T3 and T4 for each weapon, and the cannon
			// adds a second run for Metal. The keys match the field names minus the Pool suffix.
			_particles.Add(ParticleType.SiegeWeaponHitCatapultWoodA01Physical, SiegeWeaponHitCatapultWoodA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCatapultWoodT2A01Physical, SiegeWeaponHitCatapultWoodT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCatapultWoodT3A01Physical, SiegeWeaponHitCatapultWoodT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCatapultWoodT4A01Physical, SiegeWeaponHitCatapultWoodT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitBallistaWoodA01Physical, SiegeWeaponHitBallistaWoodA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitBallistaWoodT2A01Physical, SiegeWeaponHitBallistaWoodT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitBallistaWoodT3A01Physical, SiegeWeaponHitBallistaWoodT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitBallistaWoodT4A01Physical, SiegeWeaponHitBallistaWoodT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitTrebuchetWoodA01Physical, SiegeWeaponHitTrebuchetWoodA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitTrebuchetWoodT2A01Physical, SiegeWeaponHitTrebuchetWoodT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitTrebuchetWoodT3A01Physical, SiegeWeaponHitTrebuchetWoodT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitTrebuchetWoodT4A01Physical, SiegeWeaponHitTrebuchetWoodT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonWoodA01Physical, SiegeWeaponHitCannonWoodA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonWoodT2A01Physical, SiegeWeaponHitCannonWoodT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonWoodT3A01Physical, SiegeWeaponHitCannonWoodT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonWoodT4A01Physical, SiegeWeaponHitCannonWoodT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonMetalA01Physical, SiegeWeaponHitCannonMetalA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonMetalT2A01Physical, SiegeWeaponHitCannonMetalT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonMetalT3A01Physical, SiegeWeaponHitCannonMetalT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponHitCannonMetalT4A01Physical, SiegeWeaponHitCannonMetalT4A01PhysicalPool);
#endregion

#region SiegeWeaponDestroyed
			// There are sixteen entries, four per weapon, with no wood or metal split. This
			// matches the SiegeWeaponDestroyed fields exactly.
			_particles.Add(ParticleType.SiegeWeaponDestroyedCatapultA01Physical, SiegeWeaponDestroyedCatapultA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCatapultT2A01Physical, SiegeWeaponDestroyedCatapultT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCatapultT3A01Physical, SiegeWeaponDestroyedCatapultT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCatapultT4A01Physical, SiegeWeaponDestroyedCatapultT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedBallistaA01Physical, SiegeWeaponDestroyedBallistaA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedBallistaT2A01Physical, SiegeWeaponDestroyedBallistaT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedBallistaT3A01Physical, SiegeWeaponDestroyedBallistaT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedBallistaT4A01Physical, SiegeWeaponDestroyedBallistaT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedTrebuchetA01Physical, SiegeWeaponDestroyedTrebuchetA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedTrebuchetT2A01Physical, SiegeWeaponDestroyedTrebuchetT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedTrebuchetT3A01Physical, SiegeWeaponDestroyedTrebuchetT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedTrebuchetT4A01Physical, SiegeWeaponDestroyedTrebuchetT4A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCannonA01Physical, SiegeWeaponDestroyedCannonA01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCannonT2A01Physical, SiegeWeaponDestroyedCannonT2A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCannonT3A01Physical, SiegeWeaponDestroyedCannonT3A01PhysicalPool);
			_particles.Add(ParticleType.SiegeWeaponDestroyedCannonT4A01Physical, SiegeWeaponDestroyedCannonT4A01PhysicalPool);
#endregion

#region Gate Hit
			// This single line is the only gate hit registration.
			_particles.Add(ParticleType.GateHitWoodA01Physical, GateHitWoodA01PhysicalPool);
#endregion

#region Gate Destroyed
			// This single line is the only gate destroyed registration.
			_particles.Add(ParticleType.GateDestroyedWoodA01Physical, GateDestroyedWoodA01PhysicalPool);
#endregion

#region Special Ability Hit
			// These are added as Arcane, Electric, Fire and then Physical, which is not the field
			// order. Order does not matter, but each of the four needs its own line to be
			// reachable.
			_particles.Add(ParticleType.SpecialAbilityHitArcaneShieldA01Arcane, SpecialAbilityHitArcaneShieldA01ArcanePool);
			_particles.Add(ParticleType.SpecialAbilityHitArcaneShieldA01Electric, SpecialAbilityHitArcaneShieldA01ElectricPool);
			_particles.Add(ParticleType.SpecialAbilityHitArcaneShieldA01Fire, SpecialAbilityHitArcaneShieldA01FirePool);
			_particles.Add(ParticleType.SpecialAbilityHitArcaneShieldA01Physical, SpecialAbilityHitArcaneShieldA01PhysicalPool);
#endregion

#region Special Ability Destroyed
			// Added ahead of the Activated group even though its field is declared after that
			// group. Registration order has no effect on the result.
			_particles.Add(ParticleType.SpecialAbilityDestroyedArcaneShieldA01, SpecialAbilityDestroyedArcaneShieldA01Pool);
#endregion

#region Special Ability Activated
			// The four activation effects each map to a pool whose name ends in A01Pool. None of
			// these keys includes Physical.
			_particles.Add(ParticleType.SpecialAbilityActivatedArcaneExplosionA01, SpecialAbilityActivatedArcaneExplosionA01Pool);
			_particles.Add(ParticleType.SpecialAbilityActivatedArcaneImplosionA01, SpecialAbilityActivatedArcaneImplosionA01Pool);
			_particles.Add(ParticleType.SpecialAbilityActivatedElectricStrikeA01, SpecialAbilityActivatedElectricStrikeA01Pool);
			_particles.Add(ParticleType.SpecialAbilityActivatedFireExplosionA01, SpecialAbilityActivatedFireExplosionA01Pool);
#endregion

#region Special Ability Trail
			// Trace: ParticleType.SpecialAbilityVFXCannonElectricA01 reaches
			// SpecialAbilityVFXCannonElectricA01Pool, the electric entry in the cannon's set of
			// three.
			_particles.Add(ParticleType.SpecialAbilityVFXBallistaArcaneA01, SpecialAbilityVFXBallistaArcaneA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXBallistaElectricA01, SpecialAbilityVFXBallistaElectricA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXBallistaFireA01, SpecialAbilityVFXBallistaFireA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCannonArcaneA01, SpecialAbilityVFXCannonArcaneA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCannonElectricA01, SpecialAbilityVFXCannonElectricA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCannonFireA01, SpecialAbilityVFXCannonFireA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCatapultArcaneA01, SpecialAbilityVFXCatapultArcaneA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCatapultElectricA01, SpecialAbilityVFXCatapultElectricA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXCatapultFireA01, SpecialAbilityVFXCatapultFireA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXTrebuchetArcaneA01, SpecialAbilityVFXTrebuchetArcaneA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXTrebuchetElectricA01, SpecialAbilityVFXTrebuchetElectricA01Pool);
			_particles.Add(ParticleType.SpecialAbilityVFXTrebuchetFireA01, SpecialAbilityVFXTrebuchetFireA01Pool);
#endregion

#region Character Spawn
			// Nine lines, three tiers for each of Footman, Pikeman and Archer. The key suffix
			// names the tier in full.
			_particles.Add(ParticleType.CharacterSpawnFootmanTier1A01, CharacterSpawnFootmanTier1A01Pool);
			_particles.Add(ParticleType.CharacterSpawnFootmanTier2A01, CharacterSpawnFootmanTier2A01Pool);
			_particles.Add(ParticleType.CharacterSpawnFootmanTier3A01, CharacterSpawnFootmanTier3A01Pool);
			_particles.Add(ParticleType.CharacterSpawnPikemanTier1A01, CharacterSpawnPikemanTier1A01Pool);
			_particles.Add(ParticleType.CharacterSpawnPikemanTier2A01, CharacterSpawnPikemanTier2A01Pool);
			_particles.Add(ParticleType.CharacterSpawnPikemanTier3A01, CharacterSpawnPikemanTier3A01Pool);
			_particles.Add(ParticleType.CharacterSpawnArcherTier1A01, CharacterSpawnArcherTier1A01Pool);
			_particles.Add(ParticleType.CharacterSpawnArcherTier2A01, CharacterSpawnArcherTier2A01Pool);
			_particles.Add(ParticleType.CharacterSpawnArcherTier3A01, CharacterSpawnArcherTier3A01Pool);
#endregion

#region Character Hit
			// This is the only character hit registration, so other kinds and tiers have no entry
			// and their lookups return null.
			_particles.Add(ParticleType.CharacterHitFootmanTier1A01Physical, CharacterHitFootmanTier1A01PhysicalPool);
#endregion

#region Character Hurt
			// This is the only character hurt registration, and it covers Footman Tier1 alone.
			_particles.Add(ParticleType.CharacterHurtFootmanTier1A01Physical, CharacterHurtFootmanTier1A01PhysicalPool);
#endregion

#region Character Destroyed
			// There are nine entries for character destruction, matching the kinds and tiers of
			// the spawn group. Each key ends in Physical.
			_particles.Add(ParticleType.CharacterDestroyedFootmanTier1A01Physical, CharacterDestroyedFootmanTier1A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedFootmanTier2A01Physical, CharacterDestroyedFootmanTier2A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedFootmanTier3A01Physical, CharacterDestroyedFootmanTier3A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedPikemanTier1A01Physical, CharacterDestroyedPikemanTier1A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedPikemanTier2A01Physical, CharacterDestroyedPikemanTier2A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedPikemanTier3A01Physical, CharacterDestroyedPikemanTier3A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedArcherTier1A01Physical, CharacterDestroyedArcherTier1A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedArcherTier2A01Physical, CharacterDestroyedArcherTier2A01PhysicalPool);
			_particles.Add(ParticleType.CharacterDestroyedArcherTier3A01Physical, CharacterDestroyedArcherTier3A01PhysicalPool);
#endregion

#region Debris Destroyed
			// This is the same four-by-five material grid as the wall and roof registrations, here
			// for debris.
			_particles.Add(ParticleType.DebrisDestroyedWoodA01Physical, DebrisDestroyedWoodA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedWoodB01Physical, DebrisDestroyedWoodB01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedWoodC01Physical, DebrisDestroyedWoodC01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedWoodD01Physical, DebrisDestroyedWoodD01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedWoodE01Physical, DebrisDestroyedWoodE01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedStoneA01Physical, DebrisDestroyedStoneA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedStoneB01Physical, DebrisDestroyedStoneB01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedStoneC01Physical, DebrisDestroyedStoneC01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedStoneD01Physical, DebrisDestroyedStoneD01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedStoneE01Physical, DebrisDestroyedStoneE01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedIronA01Physical, DebrisDestroyedIronA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedIronB01Physical, DebrisDestroyedIronB01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedIronC01Physical, DebrisDestroyedIronC01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedIronD01Physical, DebrisDestroyedIronD01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedIronE01Physical, DebrisDestroyedIronE01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedCrystalA01Physical, DebrisDestroyedCrystalA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedCrystalB01Physical, DebrisDestroyedCrystalB01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedCrystalC01Physical, DebrisDestroyedCrystalC01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedCrystalD01Physical, DebrisDestroyedCrystalD01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedCrystalE01Physical, DebrisDestroyedCrystalE01PhysicalPool);
#endregion

#region Debris Destroyed Projectile
			// These four projectile debris kinds each get one entry, independent of the
			// ProjectileHit registrations above.
			_particles.Add(ParticleType.DebrisDestroyedProjectileRockA01Physical, DebrisDestroyedProjectileRockA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedProjectileBallistaA01Physical, DebrisDestroyedProjectileBallistaA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedProjectileCannonballA01Physical, DebrisDestroyedProjectileCannonballA01PhysicalPool);
			_particles.Add(ParticleType.DebrisDestroyedProjectileHotLiquidA01Physical, DebrisDestroyedProjectileHotLiquidA01PhysicalPool);
#endregion

#region Building Wall Construct
			// There are seven entries. Crystal has only an A01 variant, so there is no
			// BuildingWallConstructCrystalB01 registration.
			_particles.Add(ParticleType.BuildingWallConstructWoodA01, BuildingWallConstructWoodA01Pool);
			_particles.Add(ParticleType.BuildingWallConstructWoodB01, BuildingWallConstructWoodB01Pool);
			_particles.Add(ParticleType.BuildingWallConstructStoneA01, BuildingWallConstructStoneA01Pool);
			_particles.Add(ParticleType.BuildingWallConstructStoneB01, BuildingWallConstructStoneB01Pool);
			_particles.Add(ParticleType.BuildingWallConstructIronA01, BuildingWallConstructIronA01Pool);
			_particles.Add(ParticleType.BuildingWallConstructIronB01, BuildingWallConstructIronB01Pool);
			_particles.Add(ParticleType.BuildingWallConstructCrystalA01, BuildingWallConstructCrystalA01Pool);
#endregion

#region Building Wall Deconstruct
			// These seven entries mirror the Construct registrations slot for slot.
			_particles.Add(ParticleType.BuildingWallDeconstructWoodA01, BuildingWallDeconstructWoodA01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructWoodB01, BuildingWallDeconstructWoodB01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructStoneA01, BuildingWallDeconstructStoneA01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructStoneB01, BuildingWallDeconstructStoneB01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructIronA01, BuildingWallDeconstructIronA01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructIronB01, BuildingWallDeconstructIronB01Pool);
			_particles.Add(ParticleType.BuildingWallDeconstructCrystalA01, BuildingWallDeconstructCrystalA01Pool);
#endregion

#region Building Room Construct
			// There are five entries, including three separate Pikeman variants, A01, A02 and A03,
			// each with its own pool.
			_particles.Add(ParticleType.BuildingRoomConstructGarrisonA01, BuildingRoomConstructGarrisonA01Pool);
			_particles.Add(ParticleType.BuildingRoomConstructArcaneShieldA01, BuildingRoomConstructArcaneShieldA01Pool);
			_particles.Add(ParticleType.BuildingRoomConstructPikemanA01, BuildingRoomConstructPikemanA01Pool);
			_particles.Add(ParticleType.BuildingRoomConstructPikemanA02, BuildingRoomConstructPikemanA02Pool);
			_particles.Add(ParticleType.BuildingRoomConstructPikemanA03, BuildingRoomConstructPikemanA03Pool);
#endregion

#region Building Room Deconstruct
			// Added as Garrison, Pikeman and then ArcaneShield, which differs from the field
			// order. Only the key-to-field pairs matter.
			_particles.Add(ParticleType.BuildingRoomDeconstructGarrisonA01, BuildingRoomDeconstructGarrisonA01Pool);
			_particles.Add(ParticleType.BuildingRoomDeconstructPikemanA01, BuildingRoomDeconstructPikemanA01Pool);
			_particles.Add(ParticleType.BuildingRoomDeconstructArcaneShieldA01, BuildingRoomDeconstructArcaneShieldA01Pool);
#endregion

#region Building Tower Construct
			// There are four entries, one per tower weapon, in the same order as the fields.
			_particles.Add(ParticleType.BuildingTowerConstructCatapultA01, BuildingTowerConstructCatapultA01Pool);
			_particles.Add(ParticleType.BuildingTowerConstructBallistaA01, BuildingTowerConstructBallistaA01Pool);
			_particles.Add(ParticleType.BuildingTowerConstructTrebuchetA01, BuildingTowerConstructTrebuchetA01Pool);
			_particles.Add(ParticleType.BuildingTowerConstructCannonA01, BuildingTowerConstructCannonA01Pool);
#endregion

#region Building Tower Deconstruct
			// These four entries match the Construct tower registrations weapon for weapon.
			_particles.Add(ParticleType.BuildingTowerDeconstructCatapultA01, BuildingTowerDeconstructCatapultA01Pool);
			_particles.Add(ParticleType.BuildingTowerDeconstructBallistaA01, BuildingTowerDeconstructBallistaA01Pool);
			_particles.Add(ParticleType.BuildingTowerDeconstructTrebuchetA01, BuildingTowerDeconstructTrebuchetA01Pool);
			_particles.Add(ParticleType.BuildingTowerDeconstructCannonA01, BuildingTowerDeconstructCannonA01Pool);
#endregion

#region Building Decorations Construct
			// This is the single statue construction entry.
			_particles.Add(ParticleType.BuildingDecorationsConstructStatueA01, BuildingDecorationsConstructStatueA01Pool);
#endregion

#region Building Decorations Deconstruct
			// This is the single statue deconstruction entry.
			_particles.Add(ParticleType.BuildingDecorationsDeconstructStatueA01, BuildingDecorationsDeconstructStatueA01Pool);
#endregion

#region Elemental Ability Active
			// This is the last registration. If any earlier Add throws, this line never runs.
			_particles.Add(ParticleType.ElementalEffectActiveHotLiquid, ElementalEffectActiveHotLiquidPool);
#endregion
		}
		    
		  /// <summary>
		  /// Returns null when the type has no entry, so callers need a null check. For a
		  /// registered type, the result comes straight from that pool's GetPooledObject, so
		  /// ParticlePool decides what comes back, for example when the pool has nothing free. This
		  /// needs Awake to have built _particles first.
		  /// </summary>
		  public ComponentWrapper< PoolableParticleSystem > GetParticlePoolObject( ParticleType type )
		       {
		        // Checking the key first turns a missing key into a null result instead of the
		        // KeyNotFoundException that the indexer on the later return line would throw.
		        if ( !_particles.ContainsKey( type ) )
		            {
		            return null;
		            }
		
		        // A key whose field was never assigned in the Inspector still reaches this call,
		        // because Awake adds field values without inspecting them.
		        return _particles[ type ].GetPooledObject();
		        }    
		    
		    /// <summary>
		    /// Visits each registered pool once, in the dictionary's enumeration order, and clears
		    /// those whose GameObject passes the check. What Clear releases is up to ParticlePool.
		    /// The dictionary itself is left intact, so GetParticlePoolObject keeps using the same
		    /// pools afterwards.
		    /// </summary>
		    public void ClearPools()
		    {
		        // This reads only _particles.Values, so a pool assigned in the Inspector but never
		        // added in Awake is not cleared here.
		        foreach ( var particlePool in _particles.Values )
		        {
		            // Unity's implicit bool conversion on the pool's GameObject must be true
		            // before Clear runs. That conversion is false for a GameObject Unity has
		            // destroyed.
		            if ( particlePool.gameObject )
		            {
		                particlePool.Clear();
		            }
		        }
		    }

		    
		    }
}
