/*
 * Sound identifiers for battle, building, chest and merge audio, each pinned to an explicit
 * number. The thousands part of a value groups it by event kind, and the lower digits encode
 * material, weapon or element in a fixed order. Because every value is explicit, moving lines
 * changes nothing. The compiler does accept two members with the same number, and such members
 * cannot be told apart at run time.
 */
namespace SiegeCastles
{
    public enum AudioType
    {
        /// <summary>
        /// Zero is the default of any unassigned AudioType field, so such a field reads as this
        /// member.
        /// </summary>
        AudioFilePlaceholderPool = 0,

        /// <summary>
        /// Ground hits use the last digit for the projectile: catapult rock 1, ballista bolt 2,
        /// trebuchet rock 3, cannonball 4. The same projectile order recurs in the later bands.
        /// </summary>
        GroundGrassHitCatapultRock = 1,
        GroundGrassHitBallistaBolt = 2,
        GroundGrassHitTrebuchetRock = 3,
        GroundGrassHitCannonball = 4,

        /// <summary>
        /// Winter ground uses the grass numbers plus 20, so a winter cannonball hit is 4 + 20 = 24.
        /// </summary>
        GroundWinterHitCatapultRock = 21,
        GroundWinterHitBallistaBolt = 22,
        GroundWinterHitTrebuchetRock = 23,
        GroundWinterHitCannonball = 24,

        /// <summary>
        /// Projectile hits, firing and reloading step by 10 per weapon in catapult, ballista,
        /// trebuchet, cannon order. For hits that gives 1001, 1011, 1021 and 1031.
        /// </summary>
        ProjectileHitCatapultRockPhysical = 1001,
        ProjectileHitBallistaBoltPhysical = 1011,
        ProjectileHitTrebuchetRockPhysical = 1021,
        ProjectileHitCannonballPhysical = 1031,

        ProjectileFiredCatapultPhysical = 1501,
        ProjectileFiredBallistaPhysical = 1511,
        ProjectileFiredTrebuchetPhysical = 1521,
        ProjectileFiredCannonPhysical = 1531,
        ProjectileFiredCannonFusePhysical = 1541,

        ProjectileReloadCatapult = 2001,
        ProjectileReloadBallista = 2011,
        ProjectileReloadTrebuchet = 2021,
        /// <summary>
        /// Cranking variants sit one above their weapon's reload value, for example trebuchet 2021
        /// and 2022.
        /// </summary>
        ProjectileReloadTrebuchetCranking = 2022,
        ProjectileReloadCannon = 2031,
        ProjectileReloadCannonCranking = 2032,

        /// <summary>
        /// Wall hits add a projectile offset of 0 to 3 to a material base: wood 3001, stone 3051,
        /// iron 3101, crystal 3151, in steps of 50. Iron hit by a trebuchet rock is 3101 + 2 =
        /// 3103.
        /// </summary>
        WallHitWoodProjectileCatapultRockPhysical = 3001,
        WallHitWoodProjectileBallistaBoltPhysical = 3002,
        WallHitWoodProjectileTrebuchetRockPhysical = 3003,
        WallHitWoodProjectileCannonballPhysical = 3004,

        WallHitStoneProjectileCatapultRockPhysical = 3051,
        WallHitStoneProjectileBallistaBoltPhysical = 3052,
        WallHitStoneProjectileTrebuchetRockPhysical = 3053,
        WallHitStoneProjectileCannonballPhysical = 3054,

        WallHitIronProjectileCatapultRockPhysical = 3101,
        WallHitIronProjectileBallistaBoltPhysical = 3102,
        WallHitIronProjectileTrebuchetRockPhysical = 3103,
        WallHitIronProjectileCannonballPhysical = 3104,

        WallHitCrystalProjectileCatapultRockPhysical = 3151,
        WallHitCrystalProjectileBallistaBoltPhysical = 3152,
        WallHitCrystalProjectileTrebuchetRockPhysical = 3153,
        WallHitCrystalProjectileCannonballPhysical = 3154,

        /// <summary>
        /// Destroyed walls step by 10 per material from 3501, ending with crystal at 3531.
        /// </summary>
        WallDestroyedWoodPhysical = 3501,
        WallDestroyedStonePhysical = 3511,
        WallDestroyedIronPhysical = 3521,
        WallDestroyedCrystalPhysical = 3531,

        /// <summary>
        /// Roof tiles repeat the wall scheme 1000 higher for both hits and destroys. Each roof-tile
        /// value is the matching wall value plus 1000, as with 3103 and 4103.
        /// </summary>
        RoofTileHitWoodProjectileCatapultRockPhysical = 4001,
        RoofTileHitWoodProjectileBallistaBoltPhysical = 4002,
        RoofTileHitWoodProjectileTrebuchetRockPhysical = 4003,
        RoofTileHitWoodProjectileCannonballPhysical = 4004,

        RoofTileHitStoneProjectileCatapultRockPhysical = 4051,
        RoofTileHitStoneProjectileBallistaBoltPhysical = 4052,
        RoofTileHitStoneProjectileTrebuchetRockPhysical = 4053,
        RoofTileHitStoneProjectileCannonballPhysical = 4054,

        RoofTileHitIronProjectileCatapultRockPhysical = 4101,
        RoofTileHitIronProjectileBallistaBoltPhysical = 4102,
        RoofTileHitIronProjectileTrebuchetRockPhysical = 4103,
        RoofTileHitIronProjectileCannonballPhysical = 4104,

        RoofTileHitCrystalProjectileCatapultRockPhysical = 4151,
        RoofTileHitCrystalProjectileBallistaBoltPhysical = 4152,
        RoofTileHitCrystalProjectileTrebuchetRockPhysical = 4153,
        RoofTileHitCrystalProjectileCannonballPhysical = 4154,

        RoofTileDestroyedWoodPhysical = 4501,
        RoofTileDestroyedStonePhysical = 4511,
        RoofTileDestroyedIronPhysical = 4521,
        RoofTileDestroyedCrystalPhysical = 4531,

        /// <summary>
        /// Siege weapon hits are 5000 + 10 × weapon (catapult 0, ballista 1, trebuchet 2, cannon 3)
        /// + 1 for wood or 2 for metal. A metal cannon hit is 5000 + 30 + 2 = 5032, and destroys
        /// use the same weapon steps from 5501.
        /// </summary>
        SiegeWeaponHitCatapultWood = 5001,
        SiegeWeaponHitCatapultMetal = 5002,

        SiegeWeaponHitBallistaWood = 5011,
        SiegeWeaponHitBallistaMetal = 5012,

        SiegeWeaponHitTrebuchetWood = 5021,
        SiegeWeaponHitTrebuchetMetal = 5022,

        SiegeWeaponHitCannonWood = 5031,
        SiegeWeaponHitCannonMetal = 5032,

        SiegeWeaponDestroyedCatapultPhysical = 5501,
        SiegeWeaponDestroyedBallistaPhysical = 5511,
        SiegeWeaponDestroyedTrebuchetPhysical = 5521,
        SiegeWeaponDestroyedCannonPhysical = 5531,

        /// <summary>
        /// Gate hits and destroys step by 10 per material in wood, stone, iron, crystal order. Each
        /// destroy is 500 above its hit, for example stone 6011 and 6511.
        /// </summary>
        GateHitWoodPhysical = 6001,
        GateHitStonePhysical = 6011,
        GateHitIronPhysical = 6021,
        GateHitCrystalPhysical = 6031,

        GateDestroyedWoodPhysical = 6501,
        GateDestroyedStonePhysical = 6511,
        GateDestroyedIronPhysical = 6521,
        GateDestroyedCrystalPhysical = 6531,

        SpecialAbilityActivatedArcaneShield = 7001,
        SpecialAbilityActivatedStarcall = 7002,
        SpecialAbilityActivatedFireElemental = 7501,
        SpecialAbilityActivatedFrostElemental = 7502,
        SpecialAbilityActivatedAcidElemental = 7503,
        SpecialAbilityActivatedLightningElemental = 7504,
        SpecialAbilityActivatedArcaneElemental = 7505,

        /// <summary>
        /// Ability hits start at 8001 in steps of 10. The fire, frost, acid and lightning
        /// elementals take 8501 to 8531.
        /// </summary>
        SpecialAbilityHitArcaneShieldPhysical = 8001,
        SpecialAbilityHitStarcallPhysical = 8011,
        SpecialAbilityHitFireElementalPhysical = 8501,
        SpecialAbilityHitFrostElementalPhysical = 8511,
        SpecialAbilityHitAcidElementalPhysical = 8521,
        SpecialAbilityHitLightningElementalPhysical = 8531,
        SpecialAbilityHitArcaneElementalPhysical = 8241,

        /// <summary>
        /// Ability destroys step by 10 from 9001 for the spells and from 9501 for the elementals,
        /// with arcane last at 9541.
        /// </summary>
        SpecialAbilityDestroyedArcaneShieldPhysical = 9001,
        SpecialAbilityDestroyedStarcallPhysical = 9011,
        SpecialAbilityDestroyedFireElementalPhysical = 9501,
        SpecialAbilityDestroyedFrostElementalPhysical = 9511,
        SpecialAbilityDestroyedAcidElementalPhysical = 9521,
        SpecialAbilityDestroyedLightningElementalPhysical = 9531,
        SpecialAbilityDestroyedArcaneElementalPhysical = 9541,

        /// <summary>
        /// Character spawns take consecutive numbers from 10001. The attack sounds that follow are
        /// keyed by weapon (10101 to 10106), not by character.
        /// </summary>
        CharacterSpawnGarrisonFootman = 10001,
        CharacterSpawnArcheryRangeBowman = 10002,
        CharacterSpawnTavernRogue = 10003,
        CharacterSpawnPikeman = 10004,

        CharacterAttackClub = 10101,
        CharacterAttackAxe = 10102,
        CharacterAttackSword = 10103,
        CharacterAttackMace = 10104,
        CharacterAttackBow = 10105,
        CharacterAttackDagger = 10106,

        /// <summary>
        /// Each character has three emotions in victory, defeat, draw order, so its block starts at
        /// 10501 + 3 × its index (footman 0, bowman 1, rogue 2). The rogue defeat mourn is 10501 +
        /// 6 + 1 = 10508.
        /// </summary>
        CharacterBattleEndEmotionGarrisonFootmanVictoryCheer = 10501,
        CharacterBattleEndEmotionGarrisonFootmanDefeatMourn = 10502,
        CharacterBattleEndEmotionGarrisonFootmanDrawMourn = 10503,
        CharacterBattleEndEmotionArcheryRangeBowmanVictoryCheer = 10504,
        CharacterBattleEndEmotionArcheryRangeBowmanDefeatMourn = 10505,
        CharacterBattleEndEmotionArcheryRangeBowmanDrawMourn = 10506,
        CharacterBattleEndEmotionTavernRogueVictoryCheer = 10507,
        CharacterBattleEndEmotionTavernRogueDefeatMourn = 10508,
        CharacterBattleEndEmotionTavernRogueDrawMourn = 10509,

        /// <summary>
        /// Character hit, hurt and destroyed sounds each step by 10 per character from 11001, 12001
        /// and 13001. Of these three bands, only the destroyed band has a pikeman entry.
        /// </summary>
        CharacterHitGarrisonFootmanPhysical = 11001,
        CharacterHitArcheryRangeBowmanPhysical = 11011,
        CharacterHitTavernRoguePhysical = 11021,

        CharacterHurtGarrisonFootman = 12001,
        CharacterHurtArcheryRangeBowman = 12011,
        CharacterHurtTavernRogue = 12021,

        CharacterDestroyedGarrisonFootmanPhysical = 13001,
        CharacterDestroyedArcheryRangeBowmanPhysical = 13011,
        CharacterDestroyedTavernRoguePhysical = 13021,
        CharacterDestroyedPikemanPhysical = 13031,

        /// <summary>
        /// Debris destroys step by 10, per material from 14001 and per projectile from 15001, in
        /// the same orders as the wall bands.
        /// </summary>
        DebrisDestroyedWoodPhysical = 14001,
        DebrisDestroyedStonePhysical = 14011,
        DebrisDestroyedIronPhysical = 14021,
        DebrisDestroyedCrystalPhysical = 14031,

        DebrisProjectileDestroyedCatapultRockPhysical = 15001,
        DebrisProjectileDestroyedBallistaBoltPhysical = 15011,
        DebrisProjectileDestroyedTrebuchetRockPhysical = 15021,
        DebrisProjectileDestroyedCannonballPhysical = 15031,

        /// <summary>
        /// Wall construction runs from 16001 to 16004 by material, and deconstruction is 50 higher
        /// (16051 to 16054).
        /// </summary>
        BuildingWallConstructWood = 16001,
        BuildingWallConstructStone = 16002,
        BuildingWallConstructIron = 16003,
        BuildingWallConstructCrystal = 16004,

        BuildingWallDeconstructWood = 16051,
        BuildingWallDeconstructStone = 16052,
        BuildingWallDeconstructIron = 16053,
        BuildingWallDeconstructCrystal = 16054,

        /// <summary>
        /// Rooms are built from 16101 and enchanter rooms from 16151. For rooms, towers and
        /// decorations, each deconstruct value is its construct value plus 100, for example tavern
        /// 16104 and 16204.
        /// </summary>
        BuildingRoomConstructGarrison = 16101,
        BuildingRoomConstructArcaneShield = 16102,
        BuildingRoomConstructArcheryRange = 16103,
        BuildingRoomConstructTavern = 16104,
        BuildingRoomConstructStarcaller = 16105,
        BuildingRoomConstructFireEnchanter = 16151,
        BuildingRoomConstructFrostEnchanter = 16152,
        BuildingRoomConstructAcidEnchanter = 16153,
        BuildingRoomConstructLightningEnchanter = 16154,

        BuildingRoomDeconstructGarrison = 16201,
        BuildingRoomDeconstructArcaneShield = 16202,
        BuildingRoomDeconstructArcheryRange = 16203,
        BuildingRoomDeconstructTavern = 16204,
        BuildingRoomDeconstructStarcaller = 16205,
        BuildingRoomDeconstructFireEnchanter = 16251,
        BuildingRoomDeconstructFrostEnchanter = 16252,
        BuildingRoomDeconstructAcidEnchanter = 16253,
        BuildingRoomDeconstructLightningEnchanter = 16254,

        BuildingTowerConstructCatapult = 16301,
        BuildingTowerConstructBallista = 16302,
        BuildingTowerConstructTrebuchet = 16303,
        BuildingTowerConstructCannon = 16304,

        BuildingTowerDeconstructCatapult = 16401,
        BuildingTowerDeconstructBallista = 16402,
        BuildingTowerDeconstructTrebuchet = 16403,
        BuildingTowerDeconstructCannon = 16404,

        BuildingDecorationsConstructStatue = 16501,
        BuildingDecorationsConstructFlag = 16502,

        BuildingDecorationsDeconstructStatue = 16601,
        BuildingDecorationsDeconstructFlag = 16602,

        /// <summary>
        /// Elemental effects are 17000 + 100 × phase (spawn 0, active 1, destroyed 2) + 10 +
        /// element (fire 1, frost 2, acid 3, lightning 4). Active acid is 17000 + 100 + 10 + 3 =
        /// 17113.
        /// </summary>
        ElementalEffectSpawnFire = 17011,
        ElementalEffectSpawnFrost = 17012,
        ElementalEffectSpawnAcid = 17013,
        ElementalEffectSpawnLightning = 17014,

        ElementalEffectActiveFire = 17111,
        ElementalEffectActiveFrost = 17112,
        ElementalEffectActiveAcid = 17113,
        ElementalEffectActiveLightning = 17114,

        ElementalEffectDestroyedFire = 17211,
        ElementalEffectDestroyedFrost = 17212,
        ElementalEffectDestroyedAcid = 17213,
        ElementalEffectDestroyedLightning = 17214,

        /// <summary>
        /// Battle and system sounds take one hundred each within the 18000s: begin 18001,
        /// mid-battle 18101, end 18201, environment 18301, chest 18401, merge 18501, store 18601,
        /// kingdom 18701.
        /// </summary>
        BattleBeginEffectCountdown = 18001,
        BattleBeginEffectBlast = 18002,

        BattleMidEffectAllSiegeWeaponsDestroyed = 18101,
        BattleMidEffectAllRoomsDestroyed = 18102,
        BattleMidEffectKingRetreats = 18103,

        /// <summary>
        /// Each result has a theme from 18201 to 18203 and a reward effect three higher, from 18204
        /// to 18206. Both run in victory, defeat, draw order.
        /// </summary>
        BattleEndThemeNormalVictory = 18201,
        BattleEndThemeNormalDefeat = 18202,
        BattleEndThemeNormalDraw = 18203,

        BattleEndEffectRewardNormalVictory = 18204,
        BattleEndEffectRewardNormalDefeat = 18205,
        BattleEndEffectRewardNormalDraw = 18206,

        BattleEndEffectCoins = 18261,
        BattleEndEffectFireworkJet = 18262,
        BattleEndEffectFireworkBlast = 18263,

        BattleEnvironmentEffectWindDirectionChange = 18301,
        BattleEnvironmentEffectSailingIslandsCrash = 18302,
        BattleEnvironmentEffectSailingIsland = 18303,

        ChestSystemUnlockActivated = 18401,
        /// <summary>
        /// Rarities ascend from common at 18402 to ascendant at 18408, so a rarity's place in the
        /// list is its value minus 18401.
        /// </summary>
        ChestSystemRewardCommon = 18402,
        ChestSystemRewardUncommon = 18403,
        ChestSystemRewardRare = 18404,
        ChestSystemRewardEpic = 18405,
        ChestSystemRewardMythical = 18406,
        ChestSystemRewardLegendary = 18407,
        ChestSystemRewardAscendant = 18408,

        ChestSystemRewardSoftCurrency = 18409,
        ChestSystemRewardHardCurrency = 18410,

        ChestSystemRewardActivated = 18411,
        ChestSystemRewardExtraRewardActivated = 18412,
        ChestSystemRewardExtraLockBreak = 18413,
        ChestSystemPointsGained = 18414,

        MergeSystemSparks = 18501,
        MergeSystemItemsMelted = 18502,
        MergeSystemGreyItemMelted = 18503,
        MergeSystemNewItemReward = 18504,
        MergeSystemSteamRelease = 18505,

        StoreSystemPlaceholder = 18601,

        KingdomSystemPlaceholder = 18701,
    }
}
