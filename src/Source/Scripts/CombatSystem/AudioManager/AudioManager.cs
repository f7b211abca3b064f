/*
 * Routes gameplay and UI sound requests to pooled audio objects, and cross-fades looping music
 * chosen by the player's island theme. Awake turns the pools and music sources set in the
 * Inspector into dictionaries keyed by AudioType, ButtonAudioType and MusicTrack. It also builds a
 * table from MusicType and IslandTheme to one track. Callers fetch effect objects through the two
 * getters, which return null while effects are muted or when a key was never registered. PlayMusic
 * and Mute only set up fade state, and Update advances the current and previous fades each frame.
 * Start pushes the saved volumes into the two AudioMixers.
 */
using SiegeCastles.RTS;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Runs as the ImmortalSingletonBase instance for AudioManager. Each lookup method reads the
    /// dictionaries that Awake builds, so on an instance whose InitializeSingleton call returned
    /// false they stay null.
    /// </summary>
    public class AudioManager : ImmortalSingletonBase<AudioManager>
    {
        /// <summary>
        /// SetSFXVolume drives this mixer's exposed SFXVolume parameter, in decibels.
        /// </summary>
        public AudioMixer SoundEffectAudioMixer;
        /// <summary>
        /// SetMusicVolume drives this mixer's exposed MusicVolume parameter. The per-track fades
        /// below change AudioSource.volume instead, separately from this mixer setting.
        /// </summary>
        public AudioMixer MusicAudioMixer;

        public AudioClip DefaultBeepAudio;

        #region -- SFX ------------------------------------------------------------------------------------------
        #region Ground Hits

        /// <summary>
        /// Header and Space only lay out the Inspector. Awake registers each pool here under the
        /// AudioType member of the same name without the Pool suffix. Grass and winter ground hits
        /// are separate keys, so the caller has to pick the variant for the ground being hit.
        /// </summary>
        [Header("Ground Hits")]
        [SerializeField] AudioPool GroundGrassHitCatapultRockPool;
        [SerializeField] AudioPool GroundGrassHitBallistaBoltPool;
        [SerializeField] AudioPool GroundGrassHitTrebuchetRockPool;
        [SerializeField] AudioPool GroundGrassHitCannonballPool;

        [SerializeField] AudioPool GroundWinterHitCatapultRockPool;
        [SerializeField] AudioPool GroundWinterHitBallistaBoltPool;
        [SerializeField] AudioPool GroundWinterHitTrebuchetRockPool;
        [SerializeField] AudioPool GroundWinterHitCannonballPool;

        #endregion

        #region Projectile Hits

        /// <summary>
        /// Four keys, one per projectile kind, registered in Awake right after the ground hits.
        /// </summary>
        [Space]
        [Header("Projectile Hits")]
        [SerializeField] AudioPool ProjectileHitCatapultRockPhysicalPool;
        [SerializeField] AudioPool ProjectileHitBallistaBoltPhysicalPool;
        [SerializeField] AudioPool ProjectileHitTrebuchetRockPhysicalPool;               
        [SerializeField] AudioPool ProjectileHitCannonballPhysicalPool;

        #endregion

        #region Projectile Fired

        /// <summary>
        /// Awake maps the four firing pools to the matching ProjectileFired...Physical keys.
        /// </summary>
        [Space]
        [Header("Projectile Fired")]
        [SerializeField] AudioPool ProjectileFiredCatapultPhysicalPool;
        [SerializeField] AudioPool ProjectileFiredBallistaPhysicalPool;
        [SerializeField] AudioPool ProjectileFiredTrebuchetPhysicalPool;
        [SerializeField] AudioPool ProjectileFiredCannonPhysicalPool;

        [SerializeField] AudioPool ProjectileFiredCannonFusePhysicalPool;

        #endregion

        #region Projectile Reload

        /// <summary>
        /// Trebuchet and cannon each have a separate cranking pool with its own AudioType key, so a
        /// reload sound and a cranking sound are fetched separately.
        /// </summary>
        [Space]
        [Header("Projectile Reload")]
        [SerializeField] AudioPool ProjectileReloadCatapultPool;
        [SerializeField] AudioPool ProjectileReloadBallistaPool;
        [SerializeField] AudioPool ProjectileReloadTrebuchetPool;
        [SerializeField] AudioPool ProjectileReloadTrebuchetCrankingPool;
        [SerializeField] AudioPool ProjectileReloadCannonPool;
        [SerializeField] AudioPool ProjectileReloadCannonCrankingPool;

        #endregion

        #region Wall Hits

        /// <summary>
        /// Material-by-projectile grid: four materials (Wood, Stone, Iron, Crystal) times four
        /// projectile kinds gives sixteen pools, each registered under a matching WallHit key.
        /// Adding a material means a new row of fields here, four new Add calls in Awake and
        /// matching AudioType members. If the Add call is left out, GetAudioPoolObject returns null
        /// for that key.
        /// </summary>
        [Space]
        [Header("Wall Hits")]
        [SerializeField] AudioPool WallHitWoodProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool WallHitWoodProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool WallHitWoodProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool WallHitWoodProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool WallHitStoneProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool WallHitStoneProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool WallHitStoneProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool WallHitStoneProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool WallHitIronProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool WallHitIronProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool WallHitIronProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool WallHitIronProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool WallHitCrystalProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool WallHitCrystalProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool WallHitCrystalProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool WallHitCrystalProjectileCannonballPhysicalPool;

        #endregion

        #region Wall Destroyed

        /// <summary>
        /// One break sound per wall material, for the same four materials as the hit grid above.
        /// </summary>
        [Space]
        [Header("Wall Destroyed")]
        [SerializeField] AudioPool WallDestroyedWoodPhysicalPool;
        [SerializeField] AudioPool WallDestroyedStonePhysicalPool;
        [SerializeField] AudioPool WallDestroyedIronPhysicalPool;
        [SerializeField] AudioPool WallDestroyedCrystalPhysicalPool;

        #endregion

        #region Roof Tile Hits

        /// <summary>
        /// Same sixteen-entry material-by-projectile grid as Wall Hits, registered under
        /// RoofTileHit keys in Awake.
        /// </summary>
        [Space]
        [Header("Roof Tile Hits")]
        [SerializeField] AudioPool RoofTileHitWoodProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitWoodProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool RoofTileHitWoodProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitWoodProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool RoofTileHitStoneProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitStoneProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool RoofTileHitStoneProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitStoneProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool RoofTileHitIronProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitIronProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool RoofTileHitIronProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitIronProjectileCannonballPhysicalPool;

        [SerializeField] AudioPool RoofTileHitCrystalProjectileCatapultRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitCrystalProjectileBallistaBoltPhysicalPool;
        [SerializeField] AudioPool RoofTileHitCrystalProjectileTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool RoofTileHitCrystalProjectileCannonballPhysicalPool;

        #endregion

        #region Roof Tile Destroyed

        /// <summary>
        /// One break sound per roof tile material, matching the four materials of the roof hit
        /// grid.
        /// </summary>
        [Space]
        [Header("Roof Tile Destroyed")]
        [SerializeField] AudioPool RoofTileDestroyedWoodPhysicalPool;
        [SerializeField] AudioPool RoofTileDestroyedStonePhysicalPool;
        [SerializeField] AudioPool RoofTileDestroyedIronPhysicalPool;
        [SerializeField] AudioPool RoofTileDestroyedCrystalPhysicalPool;

        #endregion

        #region Siege Weapon Hits

        /// <summary>
        /// Weapon-by-surface pairs: four weapon kinds, each with a Wood and a Metal variant, eight
        /// keys in all.
        /// </summary>
        [Space]
        [Header("Siege Weapon Hits")]
        [SerializeField] AudioPool SiegeWeaponHitCatapultWoodPool;
        [SerializeField] AudioPool SiegeWeaponHitCatapultMetalPool;
        [SerializeField] AudioPool SiegeWeaponHitBallistaWoodPool;
        [SerializeField] AudioPool SiegeWeaponHitBallistaMetalPool;
        [SerializeField] AudioPool SiegeWeaponHitTrebuchetWoodPool;
        [SerializeField] AudioPool SiegeWeaponHitTrebuchetMetalPool;
        [SerializeField] AudioPool SiegeWeaponHitCannonWoodPool;
        [SerializeField] AudioPool SiegeWeaponHitCannonMetalPool;

        #endregion

        #region Siege Weapon Destroyed

        /// <summary>
        /// One break sound per weapon kind, with no surface split, unlike the hit pools above.
        /// </summary>
        [Space]
        [Header("Siege Weapon Destroyed")]
        [SerializeField] AudioPool SiegeWeaponDestroyedCatapultPhysicalPool;
        [SerializeField] AudioPool SiegeWeaponDestroyedBallistaPhysicalPool;
        [SerializeField] AudioPool SiegeWeaponDestroyedTrebuchetPhysicalPool;
        [SerializeField] AudioPool SiegeWeaponDestroyedCannonPhysicalPool;

        #endregion

        #region Gate Hits

        /// <summary>
        /// Gate hits are keyed by material only, unlike wall and roof hits, which also take the
        /// projectile kind.
        /// </summary>
        [Space]
        [Header("Gate Hits")]
        [SerializeField] AudioPool GateHitWoodPhysicalPool;
        [SerializeField] AudioPool GateHitStonePhysicalPool;
        [SerializeField] AudioPool GateHitIronPhysicalPool;
        [SerializeField] AudioPool GateHitCrystalPhysicalPool;

        #endregion

        #region Gate Destroyed

        /// <summary>
        /// One break sound per gate material, for the same four materials as the gate hits.
        /// </summary>
        [Space]
        [Header("Gate Destroyed")]
        [SerializeField] AudioPool GateDestroyedWoodPhysicalPool;
        [SerializeField] AudioPool GateDestroyedStonePhysicalPool;
        [SerializeField] AudioPool GateDestroyedIronPhysicalPool;
        [SerializeField] AudioPool GateDestroyedCrystalPhysicalPool;

        #endregion

        #region Special Ability Activated

        /// <summary>
        /// Seven ability kinds. The Activated, Hit and Destroyed groups list the same seven names,
        /// each under its own AudioType prefix.
        /// </summary>
        [Space]
        [Header("Special Ability Activated")]
        [SerializeField] AudioPool SpecialAbilityActivatedArcaneShieldPool;
        [SerializeField] AudioPool SpecialAbilityActivatedStarcallPool;
        [SerializeField] AudioPool SpecialAbilityActivatedFireElementalPool;
        [SerializeField] AudioPool SpecialAbilityActivatedFrostElementalPool;
        [SerializeField] AudioPool SpecialAbilityActivatedAcidElementalPool;
        [SerializeField] AudioPool SpecialAbilityActivatedLightningElementalPool;
        [SerializeField] AudioPool SpecialAbilityActivatedArcaneElementalPool;
        #endregion

        #region Special Ability Hit

        /// <summary>
        /// Hit variants of the seven abilities above, registered right after the activation keys.
        /// </summary>
        [Space]
        [Header("Special Ability Hit")]
        [SerializeField] AudioPool SpecialAbilityHitArcaneShieldPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitStarcallPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitFireElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitFrostElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitAcidElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitLightningElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityHitArcaneElementalPhysicalPool;
        #endregion

        #region Special Ability Destroyed

        /// <summary>
        /// Destroyed variants of the same seven abilities, keyed with the SpecialAbilityDestroyed
        /// prefix.
        /// </summary>
        [Space]
        [Header("Special Ability Destroyed")]
        [SerializeField] AudioPool SpecialAbilityDestroyedArcaneShieldPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedStarcallPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedFireElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedFrostElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedAcidElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedLightningElementalPhysicalPool;
        [SerializeField] AudioPool SpecialAbilityDestroyedArcaneElementalPhysicalPool;
        #endregion

        #region Character Spawns

        /// <summary>
        /// Three unit kinds, each named after the room it comes from. The Battle End Emotion, Hit,
        /// Hurt and Destroyed groups below reuse these three names.
        /// </summary>
        [Space]
        [Header("Character Spawns")]
        [SerializeField] AudioPool CharacterSpawnGarrisonFootmanPool;
        [SerializeField] AudioPool CharacterSpawnArcheryRangeBowmanPool;
        [SerializeField] AudioPool CharacterSpawnTavernRoguePool;

        #endregion

        #region Character Attacks

        /// <summary>
        /// Keyed by weapon rather than by unit, so any unit kind that uses a given weapon gets the
        /// same attack pool.
        /// </summary>
        [Space]
        [Header("Character Attacks")]
        [SerializeField] AudioPool CharacterAttackClubPool;
        [SerializeField] AudioPool CharacterAttackAxePool;
        [SerializeField] AudioPool CharacterAttackSwordPool;
        [SerializeField] AudioPool CharacterAttackMacePool;
        [SerializeField] AudioPool CharacterAttackBowPool;
        [SerializeField] AudioPool CharacterAttackDaggerPool;

        #endregion

        #region Character Battle End Emotions

        /// <summary>
        /// Three units times three outcomes (victory cheer, defeat mourn, draw mourn) gives nine
        /// keys.
        /// </summary>
        [Space]
        [Header("Character Battle End Emotions")]
        [SerializeField] AudioPool CharacterBattleEndEmotionGarrisonFootmanVictoryCheerPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionGarrisonFootmanDefeatMournPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionGarrisonFootmanDrawMournPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionArcheryRangeBowmanVictoryCheerPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionArcheryRangeBowmanDefeatMournPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionArcheryRangeBowmanDrawMournPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionTavernRogueVictoryCheerPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionTavernRogueDefeatMournPool;
        [SerializeField] AudioPool CharacterBattleEndEmotionTavernRogueDrawMournPool;

        #endregion

        #region Character Hits

        /// <summary>
        /// Impact sounds per unit kind; the Hurt group below is a separate key set for the same
        /// three units.
        /// </summary>
        [Space]
        [Header("Character Hits")]
        [SerializeField] AudioPool CharacterHitGarrisonFootmanPhysicalPool;
        [SerializeField] AudioPool CharacterHitArcheryRangeBowmanPhysicalPool;
        [SerializeField] AudioPool CharacterHitTavernRoguePhysicalPool;

        #endregion

        #region Character Hurts

        /// <summary>
        /// Hurt sounds per unit, registered separately from the hit pools so both can be requested
        /// for one event.
        /// </summary>
        [Space]
        [Header("Character Hurts")]
        [SerializeField] AudioPool CharacterHurtGarrisonFootmanPool;
        [SerializeField] AudioPool CharacterHurtArcheryRangeBowmanPool;
        [SerializeField] AudioPool CharacterHurtTavernRoguePool;

        #endregion

        #region Character Destroyed

        /// <summary>
        /// Death sounds per unit kind.
        /// </summary>
        [Space]
        [Header("Character Destroyed")]
        [SerializeField] AudioPool CharacterDestroyedGarrisonFootmanPhysicalPool;
        [SerializeField] AudioPool CharacterDestroyedArcheryRangeBowmanPhysicalPool;
        [SerializeField] AudioPool CharacterDestroyedTavernRoguePhysicalPool;

        #endregion

        #region Debris Destroyed

        /// <summary>
        /// Debris break sounds keyed by material. The next group keys debris by projectile kind
        /// instead.
        /// </summary>
        [Space]
        [Header("Debris Destroyed")]
        [SerializeField] AudioPool DebrisDestroyedWoodPhysicalPool;
        [SerializeField] AudioPool DebrisDestroyedStonePhysicalPool;
        [SerializeField] AudioPool DebrisDestroyedIronPhysicalPool;
        [SerializeField] AudioPool DebrisDestroyedCrystalPhysicalPool;

        #endregion

        #region Debris Projectile Destroyed

        /// <summary>
        /// Debris break sounds for the four projectile kinds, using the same names as the ground
        /// and projectile hit groups.
        /// </summary>
        [Space]
        [Header("Debris Projectile Destroyed")]
        [SerializeField] AudioPool DebrisProjectileDestroyedCatapultRockPhysicalPool;
        [SerializeField] AudioPool DebrisProjectileDestroyedBallistaBoltPhysicalPool;
        [SerializeField] AudioPool DebrisProjectileDestroyedTrebuchetRockPhysicalPool;
        [SerializeField] AudioPool DebrisProjectileDestroyedCannonballPhysicalPool;

        #endregion

        #region Building Construct Walls

        /// <summary>
        /// Construct and deconstruct pools come in matching sets for walls, rooms, towers and
        /// decorations. Each pool is registered under its own AudioType key.
        /// </summary>
        [Space]
        [Header("Building Construct Walls")]
        [SerializeField] AudioPool BuildingWallConstructWoodPool;
        [SerializeField] AudioPool BuildingWallConstructStonePool;
        [SerializeField] AudioPool BuildingWallConstructIronPool;
        [SerializeField] AudioPool BuildingWallConstructCrystalPool;

        #endregion

        #region Building Deconstruct Walls

        /// <summary>
        /// Mirror of the wall construct group, one deconstruct pool per material.
        /// </summary>
        [Space]
        [Header("Building Deconstruct Walls")]
        [SerializeField] AudioPool BuildingWallDeconstructWoodPool;
        [SerializeField] AudioPool BuildingWallDeconstructStonePool;
        [SerializeField] AudioPool BuildingWallDeconstructIronPool;
        [SerializeField] AudioPool BuildingWallDeconstructCrystalPool;

        #endregion

        #region Building Construct Rooms

        /// <summary>
        /// Nine room kinds. The deconstruct list below repeats these names one for one.
        /// </summary>
        [Header("Building Construct Rooms")]
        [SerializeField] AudioPool BuildingRoomConstructGarrisonPool;
        [SerializeField] AudioPool BuildingRoomConstructArcaneShieldPool;
        [SerializeField] AudioPool BuildingRoomConstructArcheryRangePool;
        [SerializeField] AudioPool BuildingRoomConstructTavernPool;
        [SerializeField] AudioPool BuildingRoomConstructStarcallerPool;
        [SerializeField] AudioPool BuildingRoomConstructFireEnchanterPool;
        [SerializeField] AudioPool BuildingRoomConstructFrostEnchanterPool;
        [SerializeField] AudioPool BuildingRoomConstructAcidEnchanterPool;
        [SerializeField] AudioPool BuildingRoomConstructLightningEnchanterPool;

        #endregion

        #region Building Deconstruct Rooms

        /// <summary>
        /// Deconstruct counterparts of the nine room pools above, in the same order.
        /// </summary>
        [Header("Building Deconstruct Rooms")]
        [SerializeField] AudioPool BuildingRoomDeconstructGarrisonPool;
        [SerializeField] AudioPool BuildingRoomDeconstructArcaneShieldPool;
        [SerializeField] AudioPool BuildingRoomDeconstructArcheryRangePool;
        [SerializeField] AudioPool BuildingRoomDeconstructTavernPool;
        [SerializeField] AudioPool BuildingRoomDeconstructStarcallerPool;
        [SerializeField] AudioPool BuildingRoomDeconstructFireEnchanterPool;
        [SerializeField] AudioPool BuildingRoomDeconstructFrostEnchanterPool;
        [SerializeField] AudioPool BuildingRoomDeconstructAcidEnchanterPool;
        [SerializeField] AudioPool BuildingRoomDeconstructLightningEnchanterPool;

        #endregion

        #region Building Construct Towers

        /// <summary>
        /// Tower construct sounds per siege weapon kind, using the same four weapons as the
        /// projectile groups.
        /// </summary>
        [Space]
        [Header("Building Construct Towers")]
        [SerializeField] AudioPool BuildingTowerConstructCatapultPool;
        [SerializeField] AudioPool BuildingTowerConstructBallistaPool;
        [SerializeField] AudioPool BuildingTowerConstructTrebuchetPool;
        [SerializeField] AudioPool BuildingTowerConstructCannonPool;

        #endregion

        #region Building Deconstruct Towers

        /// <summary>
        /// Deconstruct counterparts of the four tower pools.
        /// </summary>
        [Header("Building Deconstruct Towers")]
        [SerializeField] AudioPool BuildingTowerDeconstructCatapultPool;
        [SerializeField] AudioPool BuildingTowerDeconstructBallistaPool;
        [SerializeField] AudioPool BuildingTowerDeconstructTrebuchetPool;
        [SerializeField] AudioPool BuildingTowerDeconstructCannonPool;

        #endregion

        #region Building Construct Decorations

        /// <summary>
        /// Two decoration kinds, each with a construct pool here and a deconstruct pool in the next
        /// group.
        /// </summary>
        [Space]
        [Header("Building Construct Decorations")]
        [SerializeField] AudioPool BuildingDecorationsConstructStatuePool;
        [SerializeField] AudioPool BuildingDecorationsConstructFlagPool;

        #endregion

        #region Building Deconstruct Decorations

        /// <summary>
        /// Deconstruct counterparts of the statue and flag pools.
        /// </summary>
        [Header("Building Deconstruct Decorations")]
        [SerializeField] AudioPool BuildingDecorationsDeconstructStatuePool;
        [SerializeField] AudioPool BuildingDecorationsDeconstructFlagPool;

        #endregion

        #region Elemental Effect Spawns

        /// <summary>
        /// Four elements, each with a Spawn, Active and Destroyed pool across the next three
        /// groups.
        /// </summary>
        [Space]
        [Header("Elemental Effect Spawns")]
        [SerializeField] AudioPool ElementalEffectSpawnFirePool;
        [SerializeField] AudioPool ElementalEffectSpawnFrostPool;
        [SerializeField] AudioPool ElementalEffectSpawnAcidPool;
        [SerializeField] AudioPool ElementalEffectSpawnLightningPool;

        #endregion

        #region Elemental Effect Active

        /// <summary>
        /// Active-phase pools for the same four elements, each under its own key.
        /// </summary>
        [Space]
        [Header("Elemental Effect Active")]
        [SerializeField] AudioPool ElementalEffectActiveFirePool;
        [SerializeField] AudioPool ElementalEffectActiveFrostPool;
        [SerializeField] AudioPool ElementalEffectActiveAcidPool;
        [SerializeField] AudioPool ElementalEffectActiveLightningPool;

        #endregion

        #region Elemental Effect Destroyed

        /// <summary>
        /// Destroyed-phase pools for the four elements.
        /// </summary>
        [Space]
        [Header("Elemental Effect Destroyed")]
        [SerializeField] AudioPool ElementalEffectDestroyedFirePool;
        [SerializeField] AudioPool ElementalEffectDestroyedFrostPool;
        [SerializeField] AudioPool ElementalEffectDestroyedAcidPool;
        [SerializeField] AudioPool ElementalEffectDestroyedLightningPool;

        #endregion

        #region Battle Begin Effects

        /// <summary>
        /// Countdown and blast for the start of a battle, both fetched through GetAudioPoolObject
        /// like any other effect.
        /// </summary>
        [Space]
        [Header("Battle Begin Effects")]
        [SerializeField] AudioPool BattleBeginEffectCountdownPool;
        [SerializeField] AudioPool BattleBeginEffectBlastPool;
        #endregion

        #region Battle Mid Effects

        /// <summary>
        /// Three one-off battle events, each with its own key.
        /// </summary>
        [Space]
        [Header("Battle Mid Effects")]
        [SerializeField] AudioPool BattleMidEffectAllSiegeWeaponsDestroyedPool;
        [SerializeField] AudioPool BattleMidEffectAllRoomsDestroyedPool;
        [SerializeField] AudioPool BattleMidEffectKingRetreatsPool;

        #endregion

        #region Battle End Effects

        /// <summary>
        /// Battle end themes are stored as effect pools, not as music AudioSources. They therefore
        /// go through GetAudioPoolObject and the SoundEffectsMuted check rather than the music fade
        /// logic.
        /// </summary>
        [Space]
        [Header("Battle End Effects")]
        [SerializeField] AudioPool BattleEndThemeNormalVictoryPool;
        [SerializeField] AudioPool BattleEndThemeNormalDefeatPool;
        [SerializeField] AudioPool BattleEndThemeNormalDrawPool;

        [SerializeField] AudioPool BattleEndEffectRewardNormalVictoryPool;
        [SerializeField] AudioPool BattleEndEffectRewardNormalDefeatPool;
        [SerializeField] AudioPool BattleEndEffectRewardNormalDrawPool;

        [SerializeField] AudioPool BattleEndEffectCoinsPool;
        [SerializeField] AudioPool BattleEndEffectFireworkJetPool;
        [SerializeField] AudioPool BattleEndEffectFireworkBlastPool;
        #endregion

        #region Battle Environment Effects

        /// <summary>
        /// Environment sounds during battle, three keys.
        /// </summary>
        [Space]
        [Header("Battle Environment Effects")]
        [SerializeField] AudioPool BattleEnvironmentEffectWindDirectionChangePool;
        [SerializeField] AudioPool BattleEnvironmentEffectSailingIslandsCrashPool;
        [SerializeField] AudioPool BattleEnvironmentEffectSailingIslandPool;
        #endregion

        #region Chest System Effects

        /// <summary>
        /// Fourteen chest pools, including one per rarity tier from Common through Ascendant and
        /// one each for the two currency kinds.
        /// </summary>
        [Space]
        [Header("Chest System Effects")]
        [SerializeField] AudioPool ChestSystemUnlockActivatedPool;
        [SerializeField] AudioPool ChestSystemRewardCommonPool;
        [SerializeField] AudioPool ChestSystemRewardUncommonPool;
        [SerializeField] AudioPool ChestSystemRewardRarePool;
        [SerializeField] AudioPool ChestSystemRewardEpicPool;
        [SerializeField] AudioPool ChestSystemRewardMythicalPool;
        [SerializeField] AudioPool ChestSystemRewardLegendaryPool;
        [SerializeField] AudioPool ChestSystemRewardAscendantPool;
        [SerializeField] AudioPool ChestSystemRewardSoftCurrencyPool;
        [SerializeField] AudioPool ChestSystemRewardHardCurrencyPool;
        [SerializeField] AudioPool ChestSystemRewardActivatedPool;
        [SerializeField] AudioPool ChestSystemRewardExtraRewardActivatedPool;
        [SerializeField] AudioPool ChestSystemRewardExtraLockBreakPool;
        [SerializeField] AudioPool ChestSystemPointsGainedPool;

        #endregion

        #region Merge System Effects

        /// <summary>
        /// Five merge pools. The merge activation sound lives in the button table instead.
        /// </summary>
        [Space]
        [Header("Merge System Effects")]
        [SerializeField] AudioPool MergeSystemSparksPool;
        [SerializeField] AudioPool MergeSystemItemsMeltedPool;
        [SerializeField] AudioPool MergeSystemGreyItemMeltedPool;
        [SerializeField] AudioPool MergeSystemNewItemRewardPool;
        [SerializeField] AudioPool MergeSystemSteamReleasePool;
        #endregion

        #region Store System Effects

        /// <summary>
        /// StoreSystemPlaceholder and KingdomSystemPlaceholder are registered in Awake like any
        /// other key.
        /// </summary>
        [Space]
        [Header("Store System Effects")]
        [SerializeField] AudioPool StoreSystemPlaceholderPool;
        #endregion

        #region Kingdom System Effects

        [Space]
        [Header("Kingdom System Effects")]
        [SerializeField] AudioPool KingdomSystemPlaceholderPool;
        #endregion
        #endregion -----------------------------------------------------------------------------------------------

        #region -- Buttons --------------------------------------------------------------------------------------
        /// <summary>
        /// Button pools go in a separate dictionary keyed by ButtonAudioType. Its member names keep
        /// the Pool suffix, except MergeSystemActivated. SoundEffectsMuted silences these too.
        /// </summary>
        [Space]
        [Header("Button sounds")]
        [SerializeField] AudioPool ButtonPressClickPool;
        [SerializeField] AudioPool ButtonPressErrorPool;
        [SerializeField] AudioPool BattleFanfarePool;
        [SerializeField] AudioPool MergeSystemActivatedPool;
        #endregion -----------------------------------------------------------------------------------------------

        #region -- Musics ---------------------------------------------------------------------------------------

        /// <summary>
        /// Music uses one AudioSource per track instead of pools. PlayMusic only fades a source's
        /// volume and enables or disables it. There is no Autumn source; Awake routes Autumn to the
        /// grass tracks, and the store has only a grass track.
        /// </summary>
        [Space]
        [Header("Musics")]
        [SerializeField] AudioSource BattleMusicGrass;
        [SerializeField] AudioSource KingdomMusicGrass;
        [SerializeField] AudioSource BattleMusicWinter;
        [SerializeField] AudioSource KingdomMusicWinter;
        [SerializeField] AudioSource BuildingMusicGrass;
        [SerializeField] AudioSource BuildingMusicWinter;
        [SerializeField] AudioSource StoreMusicGrass;
        [SerializeField] AudioSource ChestMusicGrass;
        [SerializeField] AudioSource ChestMusicWinter;

        [Space]
        AudioSource _currentMusic;
        AudioSource _previousMusic;

        /// <summary>
        /// Elapsed seconds of the current fade. It runs from 0 up to _currentMusicTime and is
        /// divided by it to get the Lerp fraction.
        /// </summary>
        float _currentMusicT;
        float _currentMusicTime;
        /// <summary>
        /// The volume captured when the fade was set up, and the volume it ends at. The calls in
        /// this class only ever pass 1 or 0 as the target.
        /// </summary>
        float _currentMusicStartVolume;
        float _currentMusicTargetVolume;

        /// <summary>
        /// True while Update still has frames of the current fade to run. It is cleared one frame
        /// after the elapsed time reaches the duration.
        /// </summary>
        [HideInInspector] public bool CurrentMusicInTransition;

        /// <summary>
        /// Same roles as the current-music fields, for the outgoing track.
        /// </summary>
        float _previousMusicT;
        float _previousMusicTime;
        float _previousMusicStartVolume;
        float _previousMusicTargetVolume;

        [HideInInspector] public bool PreviousMusicInTransition;

        /// <summary>
        /// Public copies of the fade durations, written each time a fade is set up.
        /// </summary>
        [HideInInspector] public float CurrentMusicTransitionTime;
        [HideInInspector] public float PreviousMusicTransitionTime;

        /// <summary>
        /// SoundEffectsMuted makes both pool getters return null. Mute sets it together with
        /// MusicMuted.
        /// </summary>
        [HideInInspector] public bool SoundEffectsMuted;
        [HideInInspector] public bool MusicMuted;

        #endregion -----------------------------------------------------------------------------------------------

        #region ------------------------------------------------------------------------------------------------

        /// <summary>
        /// Filled once in Awake and only read afterwards. A key missing here makes the getters
        /// return null rather than throw.
        /// </summary>
        private Dictionary<AudioType, AudioPool> _audiosSoundEffects;
        private Dictionary<ButtonAudioType, AudioPool> _audiosButtonEffects;
        /// <summary>
        /// Maps each concrete track to its scene AudioSource. MusicTrack.Empty, which
        /// GetTrackByTheme returns on failure, is never added, so it resolves to no source.
        /// </summary>
        private Dictionary<MusicTrack, AudioSource> _musics;
        /// <summary>
        /// Two-level lookup from music category, then island theme, to a track key in _musics.
        /// </summary>
        private Dictionary<MusicType, Dictionary<IslandTheme, MusicTrack>> _themedMusicLookup;

        /// <summary>
        /// Registers the singleton first, then builds all four dictionaries. Dictionary.Add throws
        /// ArgumentException on a repeated key, so a duplicated AudioType stops Awake at that line
        /// and leaves the later tables unbuilt. A pool field left empty in the Inspector is still
        /// added, because values are not checked.
        /// </summary>
        void Awake()
        {
            // When InitializeSingleton returns false, this instance skips the setup and its
            // dictionaries stay null.
            if (!InitializeSingleton(this))
            {
                return;
            }

            // Entries follow the field order. The order has no effect on lookups; only the
            // key-to-field pairing matters.
            _audiosSoundEffects = new Dictionary<AudioType, AudioPool>();

            // SFX
            _audiosSoundEffects.Add(AudioType.GroundGrassHitCatapultRock, GroundGrassHitCatapultRockPool);
            _audiosSoundEffects.Add(AudioType.GroundGrassHitBallistaBolt, GroundGrassHitBallistaBoltPool);
            _audiosSoundEffects.Add(AudioType.GroundGrassHitTrebuchetRock, GroundGrassHitTrebuchetRockPool);
            _audiosSoundEffects.Add(AudioType.GroundGrassHitCannonball, GroundGrassHitCannonballPool);
            _audiosSoundEffects.Add(AudioType.GroundWinterHitCatapultRock, GroundWinterHitCatapultRockPool);
            _audiosSoundEffects.Add(AudioType.GroundWinterHitBallistaBolt, GroundWinterHitBallistaBoltPool);
            _audiosSoundEffects.Add(AudioType.GroundWinterHitTrebuchetRock, GroundWinterHitTrebuchetRockPool);
            _audiosSoundEffects.Add(AudioType.GroundWinterHitCannonball, GroundWinterHitCannonballPool);
            _audiosSoundEffects.Add(AudioType.ProjectileHitCatapultRockPhysical, ProjectileHitCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileHitBallistaBoltPhysical, ProjectileHitBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileHitTrebuchetRockPhysical, ProjectileHitTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileHitCannonballPhysical, ProjectileHitCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileFiredCatapultPhysical, ProjectileFiredCatapultPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileFiredBallistaPhysical, ProjectileFiredBallistaPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileFiredTrebuchetPhysical, ProjectileFiredTrebuchetPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileFiredCannonPhysical, ProjectileFiredCannonPhysicalPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadCatapult, ProjectileReloadCatapultPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadBallista, ProjectileReloadBallistaPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadTrebuchet, ProjectileReloadTrebuchetPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadTrebuchetCranking, ProjectileReloadTrebuchetCrankingPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadCannon, ProjectileReloadCannonPool);
            _audiosSoundEffects.Add(AudioType.ProjectileReloadCannonCranking, ProjectileReloadCannonCrankingPool);
            _audiosSoundEffects.Add(AudioType.WallHitWoodProjectileCatapultRockPhysical, WallHitWoodProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitWoodProjectileBallistaBoltPhysical, WallHitWoodProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitWoodProjectileTrebuchetRockPhysical, WallHitWoodProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitWoodProjectileCannonballPhysical, WallHitWoodProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitStoneProjectileCatapultRockPhysical, WallHitStoneProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitStoneProjectileBallistaBoltPhysical, WallHitStoneProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitStoneProjectileTrebuchetRockPhysical, WallHitStoneProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitStoneProjectileCannonballPhysical, WallHitStoneProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitIronProjectileCatapultRockPhysical, WallHitIronProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitIronProjectileBallistaBoltPhysical, WallHitIronProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitIronProjectileTrebuchetRockPhysical, WallHitIronProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitIronProjectileCannonballPhysical, WallHitIronProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitCrystalProjectileCatapultRockPhysical, WallHitCrystalProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitCrystalProjectileBallistaBoltPhysical, WallHitCrystalProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitCrystalProjectileTrebuchetRockPhysical, WallHitCrystalProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallHitCrystalProjectileCannonballPhysical, WallHitCrystalProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallDestroyedWoodPhysical, WallDestroyedWoodPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallDestroyedStonePhysical, WallDestroyedStonePhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallDestroyedIronPhysical, WallDestroyedIronPhysicalPool);
            _audiosSoundEffects.Add(AudioType.WallDestroyedCrystalPhysical, WallDestroyedCrystalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitWoodProjectileCatapultRockPhysical, RoofTileHitWoodProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitWoodProjectileBallistaBoltPhysical, RoofTileHitWoodProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitWoodProjectileTrebuchetRockPhysical, RoofTileHitWoodProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitWoodProjectileCannonballPhysical, RoofTileHitWoodProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitStoneProjectileCatapultRockPhysical, RoofTileHitStoneProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitStoneProjectileBallistaBoltPhysical, RoofTileHitStoneProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitStoneProjectileTrebuchetRockPhysical, RoofTileHitStoneProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitStoneProjectileCannonballPhysical, RoofTileHitStoneProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitIronProjectileCatapultRockPhysical, RoofTileHitIronProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitIronProjectileBallistaBoltPhysical, RoofTileHitIronProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitIronProjectileTrebuchetRockPhysical, RoofTileHitIronProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitIronProjectileCannonballPhysical, RoofTileHitIronProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitCrystalProjectileCatapultRockPhysical, RoofTileHitCrystalProjectileCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitCrystalProjectileBallistaBoltPhysical, RoofTileHitCrystalProjectileBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitCrystalProjectileTrebuchetRockPhysical, RoofTileHitCrystalProjectileTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileHitCrystalProjectileCannonballPhysical, RoofTileHitCrystalProjectileCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileDestroyedWoodPhysical, RoofTileDestroyedWoodPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileDestroyedStonePhysical, RoofTileDestroyedStonePhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileDestroyedIronPhysical, RoofTileDestroyedIronPhysicalPool);
            _audiosSoundEffects.Add(AudioType.RoofTileDestroyedCrystalPhysical, RoofTileDestroyedCrystalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitCatapultWood, SiegeWeaponHitCatapultWoodPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitCatapultMetal, SiegeWeaponHitCatapultMetalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitBallistaWood, SiegeWeaponHitBallistaWoodPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitBallistaMetal, SiegeWeaponHitBallistaMetalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitTrebuchetWood, SiegeWeaponHitTrebuchetWoodPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitTrebuchetMetal, SiegeWeaponHitTrebuchetMetalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitCannonWood, SiegeWeaponHitCannonWoodPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponHitCannonMetal, SiegeWeaponHitCannonMetalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponDestroyedCatapultPhysical, SiegeWeaponDestroyedCatapultPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponDestroyedBallistaPhysical, SiegeWeaponDestroyedBallistaPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponDestroyedTrebuchetPhysical, SiegeWeaponDestroyedTrebuchetPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SiegeWeaponDestroyedCannonPhysical, SiegeWeaponDestroyedCannonPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateHitWoodPhysical, GateHitWoodPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateHitStonePhysical, GateHitStonePhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateHitIronPhysical, GateHitIronPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateHitCrystalPhysical, GateHitCrystalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateDestroyedWoodPhysical, GateDestroyedWoodPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateDestroyedStonePhysical, GateDestroyedStonePhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateDestroyedIronPhysical, GateDestroyedIronPhysicalPool);
            _audiosSoundEffects.Add(AudioType.GateDestroyedCrystalPhysical, GateDestroyedCrystalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedArcaneShield, SpecialAbilityActivatedArcaneShieldPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedStarcall, SpecialAbilityActivatedStarcallPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedFireElemental, SpecialAbilityActivatedFireElementalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedFrostElemental, SpecialAbilityActivatedFrostElementalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedAcidElemental, SpecialAbilityActivatedAcidElementalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedLightningElemental, SpecialAbilityActivatedLightningElementalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityActivatedArcaneElemental, SpecialAbilityActivatedArcaneElementalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitArcaneShieldPhysical, SpecialAbilityHitArcaneShieldPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitStarcallPhysical, SpecialAbilityHitStarcallPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitFireElementalPhysical, SpecialAbilityHitFireElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitFrostElementalPhysical, SpecialAbilityHitFrostElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitAcidElementalPhysical, SpecialAbilityHitAcidElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitLightningElementalPhysical, SpecialAbilityHitLightningElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityHitArcaneElementalPhysical, SpecialAbilityHitArcaneElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedArcaneShieldPhysical, SpecialAbilityDestroyedArcaneShieldPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedStarcallPhysical, SpecialAbilityDestroyedStarcallPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedFireElementalPhysical, SpecialAbilityDestroyedFireElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedFrostElementalPhysical, SpecialAbilityDestroyedFrostElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedAcidElementalPhysical, SpecialAbilityDestroyedAcidElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedLightningElementalPhysical, SpecialAbilityDestroyedLightningElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.SpecialAbilityDestroyedArcaneElementalPhysical, SpecialAbilityDestroyedArcaneElementalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterSpawnGarrisonFootman, CharacterSpawnGarrisonFootmanPool);
            _audiosSoundEffects.Add(AudioType.CharacterSpawnArcheryRangeBowman, CharacterSpawnArcheryRangeBowmanPool);
            _audiosSoundEffects.Add(AudioType.CharacterSpawnTavernRogue, CharacterSpawnTavernRoguePool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackClub, CharacterAttackClubPool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackAxe, CharacterAttackAxePool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackSword, CharacterAttackSwordPool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackMace, CharacterAttackMacePool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackBow, CharacterAttackBowPool);
            _audiosSoundEffects.Add(AudioType.CharacterAttackDagger, CharacterAttackDaggerPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionGarrisonFootmanVictoryCheer, CharacterBattleEndEmotionGarrisonFootmanVictoryCheerPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionGarrisonFootmanDefeatMourn, CharacterBattleEndEmotionGarrisonFootmanDefeatMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionGarrisonFootmanDrawMourn, CharacterBattleEndEmotionGarrisonFootmanDrawMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionArcheryRangeBowmanVictoryCheer, CharacterBattleEndEmotionArcheryRangeBowmanVictoryCheerPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionArcheryRangeBowmanDefeatMourn, CharacterBattleEndEmotionArcheryRangeBowmanDefeatMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionArcheryRangeBowmanDrawMourn, CharacterBattleEndEmotionArcheryRangeBowmanDrawMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionTavernRogueVictoryCheer, CharacterBattleEndEmotionTavernRogueVictoryCheerPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionTavernRogueDefeatMourn, CharacterBattleEndEmotionTavernRogueDefeatMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterBattleEndEmotionTavernRogueDrawMourn, CharacterBattleEndEmotionTavernRogueDrawMournPool);
            _audiosSoundEffects.Add(AudioType.CharacterHitGarrisonFootmanPhysical, CharacterHitGarrisonFootmanPhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterHitArcheryRangeBowmanPhysical, CharacterHitArcheryRangeBowmanPhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterHitTavernRoguePhysical, CharacterHitTavernRoguePhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterHurtGarrisonFootman, CharacterHurtGarrisonFootmanPool);
            _audiosSoundEffects.Add(AudioType.CharacterHurtArcheryRangeBowman, CharacterHurtArcheryRangeBowmanPool);
            _audiosSoundEffects.Add(AudioType.CharacterHurtTavernRogue, CharacterHurtTavernRoguePool);
            _audiosSoundEffects.Add(AudioType.CharacterDestroyedGarrisonFootmanPhysical, CharacterDestroyedGarrisonFootmanPhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterDestroyedArcheryRangeBowmanPhysical, CharacterDestroyedArcheryRangeBowmanPhysicalPool);
            _audiosSoundEffects.Add(AudioType.CharacterDestroyedTavernRoguePhysical, CharacterDestroyedTavernRoguePhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisDestroyedWoodPhysical, DebrisDestroyedWoodPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisDestroyedStonePhysical, DebrisDestroyedStonePhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisDestroyedIronPhysical, DebrisDestroyedIronPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisDestroyedCrystalPhysical, DebrisDestroyedCrystalPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisProjectileDestroyedCatapultRockPhysical, DebrisProjectileDestroyedCatapultRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisProjectileDestroyedBallistaBoltPhysical, DebrisProjectileDestroyedBallistaBoltPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisProjectileDestroyedTrebuchetRockPhysical, DebrisProjectileDestroyedTrebuchetRockPhysicalPool);
            _audiosSoundEffects.Add(AudioType.DebrisProjectileDestroyedCannonballPhysical, DebrisProjectileDestroyedCannonballPhysicalPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallConstructWood, BuildingWallConstructWoodPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallConstructStone, BuildingWallConstructStonePool);
            _audiosSoundEffects.Add(AudioType.BuildingWallConstructIron, BuildingWallConstructIronPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallConstructCrystal, BuildingWallConstructCrystalPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallDeconstructWood, BuildingWallDeconstructWoodPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallDeconstructStone, BuildingWallDeconstructStonePool);
            _audiosSoundEffects.Add(AudioType.BuildingWallDeconstructIron, BuildingWallDeconstructIronPool);
            _audiosSoundEffects.Add(AudioType.BuildingWallDeconstructCrystal, BuildingWallDeconstructCrystalPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructGarrison, BuildingRoomConstructGarrisonPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructArcaneShield, BuildingRoomConstructArcaneShieldPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructArcheryRange, BuildingRoomConstructArcheryRangePool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructTavern, BuildingRoomConstructTavernPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructStarcaller, BuildingRoomConstructStarcallerPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructFireEnchanter, BuildingRoomConstructFireEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructFrostEnchanter, BuildingRoomConstructFrostEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructAcidEnchanter, BuildingRoomConstructAcidEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomConstructLightningEnchanter, BuildingRoomConstructLightningEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructGarrison, BuildingRoomDeconstructGarrisonPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructArcaneShield, BuildingRoomDeconstructArcaneShieldPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructArcheryRange, BuildingRoomDeconstructArcheryRangePool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructTavern, BuildingRoomDeconstructTavernPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructStarcaller, BuildingRoomDeconstructStarcallerPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructFireEnchanter, BuildingRoomDeconstructFireEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructFrostEnchanter, BuildingRoomDeconstructFrostEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructAcidEnchanter, BuildingRoomDeconstructAcidEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingRoomDeconstructLightningEnchanter, BuildingRoomDeconstructLightningEnchanterPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerConstructCatapult, BuildingTowerConstructCatapultPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerConstructBallista, BuildingTowerConstructBallistaPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerConstructTrebuchet, BuildingTowerConstructTrebuchetPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerConstructCannon, BuildingTowerConstructCannonPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerDeconstructCatapult, BuildingTowerDeconstructCatapultPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerDeconstructBallista, BuildingTowerDeconstructBallistaPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerDeconstructTrebuchet, BuildingTowerDeconstructTrebuchetPool);
            _audiosSoundEffects.Add(AudioType.BuildingTowerDeconstructCannon, BuildingTowerDeconstructCannonPool);
            _audiosSoundEffects.Add(AudioType.BuildingDecorationsConstructStatue, BuildingDecorationsConstructStatuePool);
            _audiosSoundEffects.Add(AudioType.BuildingDecorationsConstructFlag, BuildingDecorationsConstructFlagPool);
            _audiosSoundEffects.Add(AudioType.BuildingDecorationsDeconstructStatue, BuildingDecorationsDeconstructStatuePool);
            _audiosSoundEffects.Add(AudioType.BuildingDecorationsDeconstructFlag, BuildingDecorationsDeconstructFlagPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectSpawnFire, ElementalEffectSpawnFirePool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectSpawnFrost, ElementalEffectSpawnFrostPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectSpawnAcid, ElementalEffectSpawnAcidPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectSpawnLightning, ElementalEffectSpawnLightningPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectActiveFire, ElementalEffectActiveFirePool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectActiveFrost, ElementalEffectActiveFrostPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectActiveAcid, ElementalEffectActiveAcidPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectActiveLightning, ElementalEffectActiveLightningPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectDestroyedFire, ElementalEffectDestroyedFirePool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectDestroyedFrost, ElementalEffectDestroyedFrostPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectDestroyedAcid, ElementalEffectDestroyedAcidPool);
            _audiosSoundEffects.Add(AudioType.ElementalEffectDestroyedLightning, ElementalEffectDestroyedLightningPool);
            _audiosSoundEffects.Add(AudioType.BattleBeginEffectCountdown, BattleBeginEffectCountdownPool);
            _audiosSoundEffects.Add(AudioType.BattleBeginEffectBlast, BattleBeginEffectBlastPool);
            _audiosSoundEffects.Add(AudioType.BattleMidEffectAllSiegeWeaponsDestroyed, BattleMidEffectAllSiegeWeaponsDestroyedPool);
            _audiosSoundEffects.Add(AudioType.BattleMidEffectAllRoomsDestroyed, BattleMidEffectAllRoomsDestroyedPool);
            _audiosSoundEffects.Add(AudioType.BattleMidEffectKingRetreats, BattleMidEffectKingRetreatsPool);
            _audiosSoundEffects.Add(AudioType.BattleEndThemeNormalVictory, BattleEndThemeNormalVictoryPool);
            _audiosSoundEffects.Add(AudioType.BattleEndThemeNormalDefeat, BattleEndThemeNormalDefeatPool);
            _audiosSoundEffects.Add(AudioType.BattleEndThemeNormalDraw, BattleEndThemeNormalDrawPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectRewardNormalVictory, BattleEndEffectRewardNormalVictoryPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectRewardNormalDefeat, BattleEndEffectRewardNormalDefeatPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectRewardNormalDraw, BattleEndEffectRewardNormalDrawPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectCoins, BattleEndEffectCoinsPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectFireworkJet, BattleEndEffectFireworkJetPool);
            _audiosSoundEffects.Add(AudioType.BattleEndEffectFireworkBlast, BattleEndEffectFireworkBlastPool);
            _audiosSoundEffects.Add(AudioType.BattleEnvironmentEffectWindDirectionChange, BattleEnvironmentEffectWindDirectionChangePool);
            _audiosSoundEffects.Add(AudioType.BattleEnvironmentEffectSailingIslandsCrash, BattleEnvironmentEffectSailingIslandsCrashPool);
            _audiosSoundEffects.Add(AudioType.BattleEnvironmentEffectSailingIsland, BattleEnvironmentEffectSailingIslandPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemUnlockActivated, ChestSystemUnlockActivatedPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardCommon, ChestSystemRewardCommonPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardUncommon, ChestSystemRewardUncommonPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardRare, ChestSystemRewardRarePool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardEpic, ChestSystemRewardEpicPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardMythical, ChestSystemRewardMythicalPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardLegendary, ChestSystemRewardLegendaryPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardAscendant, ChestSystemRewardAscendantPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardSoftCurrency, ChestSystemRewardSoftCurrencyPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardHardCurrency, ChestSystemRewardHardCurrencyPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardActivated, ChestSystemRewardActivatedPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardExtraRewardActivated, ChestSystemRewardExtraRewardActivatedPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemRewardExtraLockBreak, ChestSystemRewardExtraLockBreakPool);
            _audiosSoundEffects.Add(AudioType.ChestSystemPointsGained, ChestSystemPointsGainedPool);
            _audiosSoundEffects.Add(AudioType.MergeSystemSparks, MergeSystemSparksPool);
            _audiosSoundEffects.Add(AudioType.MergeSystemItemsMelted, MergeSystemItemsMeltedPool);
            _audiosSoundEffects.Add(AudioType.MergeSystemGreyItemMelted, MergeSystemGreyItemMeltedPool);
            _audiosSoundEffects.Add(AudioType.MergeSystemNewItemReward, MergeSystemNewItemRewardPool);
            _audiosSoundEffects.Add(AudioType.MergeSystemSteamRelease, MergeSystemSteamReleasePool);
            _audiosSoundEffects.Add(AudioType.StoreSystemPlaceholder, StoreSystemPlaceholderPool);
            _audiosSoundEffects.Add(AudioType.KingdomSystemPlaceholder, KingdomSystemPlaceholderPool);

            // Buttons
            _audiosButtonEffects = new Dictionary<ButtonAudioType, AudioPool>();
            // Four button entries. Button callers use GetButtonAudioPoolObject, not
            // GetAudioPoolObject, so a ButtonAudioType is never looked up in the effect table.
            _audiosButtonEffects.Add(ButtonAudioType.ButtonPressClickPool, ButtonPressClickPool);
            _audiosButtonEffects.Add(ButtonAudioType.ButtonPressErrorPool, ButtonPressErrorPool);
            _audiosButtonEffects.Add(ButtonAudioType.BattleFanfarePool, BattleFanfarePool);
            _audiosButtonEffects.Add(ButtonAudioType.MergeSystemActivated, MergeSystemActivatedPool);

            // Music

            _musics = new Dictionary<MusicTrack, AudioSource>();
            // Keys come from MusicTrack. The order here differs from the field order, which does
            // not affect lookups.
            _musics.Add(MusicTrack.KingdomMusicGrass, KingdomMusicGrass);
            _musics.Add(MusicTrack.BattleMusicGrass, BattleMusicGrass);
            _musics.Add(MusicTrack.BattleMusicWinter, BattleMusicWinter);
            _musics.Add(MusicTrack.KingdomMusicWinter, KingdomMusicWinter);
            _musics.Add(MusicTrack.BuildingMusicGrass, BuildingMusicGrass);
            _musics.Add(MusicTrack.BuildingMusicWinter, BuildingMusicWinter);
            _musics.Add(MusicTrack.StoreMusicGrass, StoreMusicGrass);
            _musics.Add(MusicTrack.ChestMusicGrass, ChestMusicGrass);
            _musics.Add(MusicTrack.ChestMusicWinter, ChestMusicWinter);

            // Themed
            _themedMusicLookup = new Dictionary<MusicType, Dictionary<IslandTheme, MusicTrack>>();

            // KingdomMusic
            _themedMusicLookup.Add(MusicType.KingdomMusic, new Dictionary<IslandTheme, MusicTrack>());
            // Each category gets an inner dictionary with entries for Grass, Winter and Autumn. A
            // theme outside these three makes GetTrackByTheme fall through to MusicTrack.Empty.
            _themedMusicLookup[MusicType.KingdomMusic].Add(IslandTheme.Grass, MusicTrack.KingdomMusicGrass);
            _themedMusicLookup[MusicType.KingdomMusic].Add(IslandTheme.Winter, MusicTrack.KingdomMusicWinter);
            // Autumn has no kingdom track of its own and reuses the grass one. The battle,
            // building and chest tables do the same.
            _themedMusicLookup[MusicType.KingdomMusic].Add(IslandTheme.Autumn, MusicTrack.KingdomMusicGrass);

            // BattleMusic
            _themedMusicLookup.Add(MusicType.BattleMusic, new Dictionary<IslandTheme, MusicTrack>());
            _themedMusicLookup[MusicType.BattleMusic].Add(IslandTheme.Grass, MusicTrack.BattleMusicGrass);
            _themedMusicLookup[MusicType.BattleMusic].Add(IslandTheme.Winter, MusicTrack.BattleMusicWinter);
            _themedMusicLookup[MusicType.BattleMusic].Add(IslandTheme.Autumn, MusicTrack.BattleMusicGrass);

            // BuildingMusic
            _themedMusicLookup.Add(MusicType.BuildingMusic, new Dictionary<IslandTheme, MusicTrack>());
            _themedMusicLookup[MusicType.BuildingMusic].Add(IslandTheme.Grass, MusicTrack.BuildingMusicGrass);
            _themedMusicLookup[MusicType.BuildingMusic].Add(IslandTheme.Winter, MusicTrack.BuildingMusicWinter);
            _themedMusicLookup[MusicType.BuildingMusic].Add(IslandTheme.Autumn, MusicTrack.BuildingMusicGrass);

            // StoreMusic
            _themedMusicLookup.Add(MusicType.StoreMusic, new Dictionary<IslandTheme, MusicTrack>());
            // One store track serves all three themes, so changing theme never changes the store
            // music.
            _themedMusicLookup[MusicType.StoreMusic].Add(IslandTheme.Grass, MusicTrack.StoreMusicGrass);
            _themedMusicLookup[MusicType.StoreMusic].Add(IslandTheme.Winter, MusicTrack.StoreMusicGrass);
            _themedMusicLookup[MusicType.StoreMusic].Add(IslandTheme.Autumn, MusicTrack.StoreMusicGrass);

            // ChestMusic
            _themedMusicLookup.Add(MusicType.ChestMusic, new Dictionary<IslandTheme, MusicTrack>());
            _themedMusicLookup[MusicType.ChestMusic].Add(IslandTheme.Grass, MusicTrack.ChestMusicGrass);
            _themedMusicLookup[MusicType.ChestMusic].Add(IslandTheme.Winter, MusicTrack.ChestMusicWinter);
            _themedMusicLookup[MusicType.ChestMusic].Add(IslandTheme.Autumn, MusicTrack.ChestMusicGrass);
        }

        /// <summary>
        /// Start runs after Awake, and needs PlayerManager.Instance and its PlayerData to exist by
        /// then. The saved volumes are pushed to the mixers through the setters, which also write
        /// the same values back to PlayerData.
        /// </summary>
        void Start()
        {
            
            // Reads the persisted linear volumes; the setters below convert them to decibels.
            var musicVolume = PlayerManager.Instance.PlayerData.MusicVolume;
            var SFXVolume = PlayerManager.Instance.PlayerData.SFXVolume;
            SetMusicVolume(musicVolume);
            SetSFXVolume(SFXVolume);
        }

        #endregion

        #region ------------------------------------------------------------------------------------------------

        /// <summary>
        /// Returns a pooled effect object for type, or null. Callers must handle null, which means
        /// either effects are muted or no pool was registered for that key. A registered key
        /// delegates to whatever the pool's GetPooledObject returns.
        /// </summary>
        public ComponentWrapper<RandomAudioClip> GetAudioPoolObject(AudioType type)
        {
            // Muting is checked before the lookup, so while muted no pool object is taken out.
            if (SoundEffectsMuted)
            {
                return null;
            }

            // Only the presence of the key is checked, not whether the stored pool reference is
            // set.
            if (!_audiosSoundEffects.ContainsKey(type))
            {
                return null;
            }

            return _audiosSoundEffects[type].GetPooledObject();
        }

        /// <summary>
        /// Same flow as GetAudioPoolObject, over the button table.
        /// </summary>
        public ComponentWrapper<RandomAudioClip> GetButtonAudioPoolObject(ButtonAudioType type)
        {
            if (SoundEffectsMuted)
            {
                return null;
            }

            // Keys come only from the four Add calls for buttons in Awake; any other
            // ButtonAudioType value returns null.
            if (!_audiosButtonEffects.ContainsKey(type))
            {
                return null;
            }

            return _audiosButtonEffects[type].GetPooledObject();
        }

        /// <summary>
        /// Resolves a category to the track for the player's current island theme. It returns
        /// MusicTrack.Empty when PlayerManager or its CurrentThemeData is missing, when type has no
        /// table (MusicType.None never gets one in Awake), or when the theme has no entry. Example:
        /// BattleMusic with theme Autumn gives BattleMusicGrass.
        /// </summary>
        MusicTrack GetTrackByTheme(MusicType type)
        {
            // Checked first, so a missing PlayerManager gives Empty even for categories that have
            // a table.
            if(PlayerManager.Instance == null)
            {
                return MusicTrack.Empty;
            }
            if (_themedMusicLookup.ContainsKey(type))
            {
                // PlayerManager.Instance was already checked above; what this line adds is the
                // check on the theme data.
                if((PlayerManager.Instance == null || PlayerManager.Instance.CurrentThemeData == null))
                {
                    return MusicTrack.Empty;
                }
                var theme = PlayerManager.Instance.CurrentThemeData.IslandTheme;

                // Themes without an entry skip this return and fall to Empty below.
                if (_themedMusicLookup[type].ContainsKey(theme))
                {
                    return _themedMusicLookup[type][theme];
                }
            }
            // PlayMusic turns Empty into a null source, because _musics has no Empty key.
            return MusicTrack.Empty;
        }


        /// <summary>
        /// Switches or fades music over time seconds. A different track becomes current and fades
        /// to full volume, while the replaced track fades out three times faster. The same track,
        /// once silent, fades back in. MusicType.None fades the current track to silence. Asking
        /// for the track already playing at audible volume does nothing.
        /// </summary>
        public void PlayMusic(MusicType type, float time = 1f)
        {
            // For MusicType.None this always yields Empty, since None has no entry in
            // _themedMusicLookup.
            var musicTrack = GetTrackByTheme(type);
            // An unresolved track gives null here.
            AudioSource newMusic = _musics.ContainsKey(musicTrack) ? _musics[musicTrack] : null;

            // For None a null source is expected, and the None branch below runs. For any other
            // type a null source means the theme lookup failed, for example because PlayerManager
            // is missing, and the music is left unchanged apart from the logged error.
            if (newMusic == null && type != MusicType.None)
            {
                Debug.LogError("Missing music from dictionary: " + type.ToString());
                return;
            }

            if (type != MusicType.None)
            {
                // Compares AudioSource references. Moving from a Grass to an Autumn island with
                // KingdomMusic resolves to the same source, so it counts as the same music and no
                // cross-fade starts.
                if (_currentMusic != newMusic)
                {
                    // When nothing was playing yet, _previousMusic keeps whatever it held before
                    // and is faded again below if it is set.
                    if (_currentMusic != null)
                    {
                        _previousMusic = _currentMusic;
                    }

                    // Same value as newMusic, looked up a second time.
                    _currentMusic = _musics.ContainsKey(musicTrack) ? _musics[musicTrack] : null;
                    // Example with time = 1: the new track ramps from its present volume to 1 over
                    // 1 s, while the old one drops to 0 over about 0.33 s. Switching back to a
                    // track that is still fading out also works: it becomes current again and its
                    // fade to 1 starts from the volume it has reached.
                    CurrentMusicTransition(time, 1f);
                    // Restarts the previous fade even if one was already running, so a third quick
                    // switch takes over the previous slot with a fresh fade from the present
                    // volume.
                    PreviousMusicTransition(time / 3f, 0f);
                    return;
                }
                else if (_currentMusic == newMusic && Utility.TestFloatEquals(_currentMusic.volume, 0f, 0.01f))
                {
                    // Reached after Mute(true) or PlayMusic(None) has silenced this same track. A
                    // volume within 0.01 of 0 counts as silent, and the track fades back to 1 over
                    // time.
                    CurrentMusicTransition(time, 1f);
                    return;
                }
            }
            else
            {
                // MusicType.None fades the current track to 0 and leaves _previousMusic alone, so
                // a fade-out already running on it continues.
                CurrentMusicTransition(time, 0f);
            }
        }

        /// <summary>
        /// Sets both mute flags together. Muting fades the current track out over 0.2 s and stops
        /// effect objects from being handed out. Unmuting only clears the flags, so music comes
        /// back on the next PlayMusic call.
        /// </summary>
        public void Mute(bool muted)
        {
            SoundEffectsMuted = muted;
            MusicMuted = muted;

            if (muted)
            {
                // Goes through the None branch of PlayMusic, which fades only the current track; a
                // previous track still fading keeps its own fade.
                PlayMusic(MusicType.None, 0.2f);
            }
        }

        /// <summary>
        /// Drives both fades, one step per frame for each fade in progress. The two run
        /// independently, each with its own duration.
        /// </summary>
        void Update()
        {
            // The flag is set only by the setup overload, so a finished fade costs nothing per
            // frame.
            if (CurrentMusicInTransition)
            {
                CurrentMusicTransition();
            }

            if (PreviousMusicInTransition)
            {
                PreviousMusicTransition();
            }
        }

        /// <summary>
        /// Sets up a fade of the current source from its present volume to targetVolume over time
        /// seconds; Update then runs the steps. Calling it mid-fade restarts from the volume
        /// reached so far, so the volume does not jump. With no current source it returns and
        /// leaves the flag as it was.
        /// </summary>
        void CurrentMusicTransition(float time, float targetVolume)
        {
            if (_currentMusic == null)
            {
                return;
            }

            // Written before the flag so the public fields describe the fade that Update is about
            // to run.
            CurrentMusicTransitionTime = time;
            CurrentMusicInTransition = true;
            _currentMusicTargetVolume = targetVolume;
            // Starting from the live volume rather than from 0 or 1 keeps the fade continuous when
            // one fade interrupts another.
            _currentMusicStartVolume = _currentMusic.volume;
            // Resetting the elapsed time makes the new duration apply in full, whatever the
            // previous fade had reached.
            _currentMusicT = 0f;
            _currentMusicTime = time;
        }

        /// <summary>
        /// Same as the current-source setup, for the outgoing track. With no previous source
        /// nothing is set up.
        /// </summary>
        void PreviousMusicTransition(float time, float targetVolume)
        {
            if (_previousMusic == null)
            {
                return;
            }

            PreviousMusicTransitionTime = time;
            PreviousMusicInTransition = true;
            _previousMusicTargetVolume = targetVolume;
            _previousMusicStartVolume = _previousMusic.volume;
            _previousMusicT = 0f;
            _previousMusicTime = time;
        }

        /// <summary>
        /// One frame of the current fade. Elapsed time grows by Time.deltaTime until it reaches the
        /// duration; the next frame pins it there and clears the flag. Mathf.Lerp clamps its
        /// fraction to 0..1, so overshoot on the last frame cannot push the volume past the target.
        /// Example: start 0, target 1, duration 1 s, 0.25 s frames: 0.25, 0.5, 0.75, 1.0, then one
        /// more frame at 1.0 that ends the fade.
        /// </summary>
        void CurrentMusicTransition()
        {
            // Uses Unity's object truth test, so a destroyed AudioSource is skipped as well as a
            // null one.
            if (!_currentMusic)
            {
                return;
            }

            // Uses scaled Time.deltaTime, so a fade stalls while Time.timeScale is 0.
            if (_currentMusicT < _currentMusicTime)
            {
                _currentMusicT += Time.deltaTime;
            }
            else
            {
                // Pinning to the duration makes the final Lerp fraction exactly 1, landing on the
                // target volume.
                _currentMusicT = _currentMusicTime;
                CurrentMusicInTransition = false;
            }

            // With target 0 and start 0.8 halfway through, the fraction is 0.5 and the volume is
            // 0.4.
            var currentVol = Mathf.Lerp(_currentMusicStartVolume, _currentMusicTargetVolume, _currentMusicT / _currentMusicTime);
            _currentMusic.volume = currentVol;

            // Near silence is taken as within 0.001 of 0. Below that, the source is switched off
            // rather than left playing inaudibly.
            if (Utility.TestFloatEquals(_currentMusic.volume, 0f, 0.001f))
            {
                _currentMusic.enabled = false;
                if (_currentMusic != null)
                {
                    // Frees the clip's loaded sample data while the source is silent and disabled.
                    _currentMusic.clip.UnloadAudioData();
                }
            }
            else
            {
                // Any audible volume re-enables the source. On a fade-in from 0 this happens on
                // the first step, since the volume is already above the threshold after one frame.
                _currentMusic.enabled = true;
            }
        }

        /// <summary>
        /// Outgoing-track counterpart of the step above. Update calls it only while
        /// PreviousMusicInTransition is set, and that flag is set only after _previousMusic was
        /// non-null.
        /// </summary>
        void PreviousMusicTransition()
        {
            if (_previousMusicT < _previousMusicTime)
            {
                _previousMusicT += Time.deltaTime;
            }
            else
            {
                // Ends the outgoing fade the frame after its elapsed time reaches the duration, as
                // for the current track.
                _previousMusicT = _previousMusicTime;
                PreviousMusicInTransition = false;
            }

            // Example: time = 1 in PlayMusic gives a fade of about 0.333 s, so a track at volume 1
            // drops by about 0.05 per 1/60 s frame.
            var currentVol = Mathf.Lerp(_previousMusicStartVolume, _previousMusicTargetVolume, _previousMusicT / _previousMusicTime);
            _previousMusic.volume = currentVol;

            // Once silent, the outgoing source is disabled and its clip data unloaded like the
            // current one. An unfinished fade leaves it enabled and playing quietly.
            if (Utility.TestFloatEquals(_previousMusic.volume, 0f, 0.001f))
            {
                _previousMusic.enabled = false;
                if (_previousMusic != null)
                {
                    _previousMusic.clip.UnloadAudioData();
                }
            }
            else
            {
                _previousMusic.enabled = true;
            }
        }
        #endregion ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Stores the linear value in PlayerData and converts it to decibels for the mixer as 20 *
        /// log10(value). Examples: 1 gives 0 dB, 0.5 gives about -6.02 dB, 0.1 gives -20 dB.
        /// </summary>
        public void SetMusicVolume(float value)
        {
            PlayerManager.Instance.PlayerData.MusicVolume = value;
            // AudioMixer.SetFloat returns false when the mixer has no exposed parameter of this
            // name; the result is ignored here.
            MusicAudioMixer.SetFloat("MusicVolume", Mathf.Log10(value) * 20);
        }
        /// <summary>
        /// Same linear-to-decibel conversion for effects, stored as SFXVolume.
        /// </summary>
        public void SetSFXVolume(float value)
        {
            PlayerManager.Instance.PlayerData.SFXVolume = value;
            // The parameter name must match an exposed parameter on SoundEffectAudioMixer for the
            // change to take effect.
            SoundEffectAudioMixer.SetFloat("SFXVolume", Mathf.Log10(value) * 20);
        }
    }
}
