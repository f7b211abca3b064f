/*
 * Enumerations for block materials, blueprints, buildings, grid cells and decorations used in
 * construction.
 */
namespace SiegeCastles
{
    public enum BlockMaterial
    {
        /// <summary>
        /// None is -1, so it stays outside the tier arithmetic below.
        /// </summary>
        None = -1,

        /// <summary>
        /// Value = (tier - 1) × 4 + material, with wood 0, stone 1, iron 2, crystal 3. IronT3 is 2
        /// × 4 + 2 = 10, and back again 10 / 4 + 1 gives tier 3 while 10 % 4 gives 2, iron.
        /// </summary>
        WoodT1 = 0,
        StoneT1 = 1,
        IronT1 = 2,
        CrystalT1 = 3,

        WoodT2 = 4,
        StoneT2 = 5,
        IronT2 = 6,
        CrystalT2 = 7,

        WoodT3 = 8,
        StoneT3 = 9,
        IronT3 = 10,
        CrystalT3 = 11,

        WoodT4 = 12,
        StoneT4 = 13,
        IronT4 = 14,
        CrystalT4 = 15,

        WoodT5 = 16,
        StoneT5 = 17,
        IronT5 = 18,
        CrystalT5 = 19,
    }

    public enum BlueprintSlots
    {
        /// <summary>
        /// Values are implicit from 0, so a slot's number is its value plus 1; Blueprint10 is 9.
        /// </summary>
        Blueprint1,
        Blueprint2,
        Blueprint3,
        Blueprint4,
        Blueprint5,
        Blueprint6,
        Blueprint7,
        Blueprint8,
        Blueprint9,
        Blueprint10,
    }

    public enum BuildingEffectType
    {
        Nothing,
        WorkerIncrease,
        PowerScoreIncrease,
        SpiritMaxCapIncrease,
    }

    public enum BuildingMasterPanelStatus
    {
        Closed,
        ConfirmBuildOrder,
        BuildingCompleted,
        ConfirmTask,
        TaskCompleted,
        TimeSkip,
        TaskFailed,
    }

    public enum BuildingMode
    {
        None,
        Building,
        Upgrade,
        Idle,
        AlwaysEnabled,
    }

    public enum BuildingTierUpgradeResult
    {
        Undefined,
        Upgrade,
        TierMaxed,
        HasAlreadyJob,
    }

    public enum BuildingType
    {
        /// <summary>
        /// None is -1, kingdom buildings take 0 to 9, and Castle sits apart at 99.
        /// </summary>
        None = -1,
        Academy = 0,
        Embassy = 1,
        Farm = 2,
        Forge = 3,
        Lighthouse = 4,
        Silo = 5,
        Tavern = 6,
        Town = 7,
        Workshop = 8,
        Treasury = 9,

        Castle = 99,
    }

    public enum GridStatus
    {
        /// <summary>
        /// Built is 0, the default of an unassigned GridStatus.
        /// </summary>
        Built,
        Buildable,
        Blocked,
        Empty,
    }

    public enum GroupType
    {
        None,
        Standard,
        Upgraded,
    }

    public enum Decoration
    {
        /// <summary>
        /// None aliases Empty, so both names are 0 and cannot be told apart once stored as a
        /// number.
        /// </summary>
        Empty = 0,
        None = Empty,

        /// <summary>
        /// Decorations are grouped by tens: banners 11 to 16, statues 21 to 22, vines 31 to 32,
        /// windows from 41.
        /// </summary>
        Banner1 = 11,
        Banner2 = 12,
        Banner3 = 13,
        Banner4 = 14,
        BannerAlpha = 15,
        BannerBeta = 16,

        Statue1 = 21,
        Statue2 = 22,

        Vines1 = 31,
        Vines2 = 32,

        Window1 = 41,
        Window2 = 42,
        Window3 = 43,
        Window4 = 44,
        Window5 = 45,
        Window6 = 46,
        Window7 = 47,
        Window8 = 48,
        Window9 = 49,

        Window10 = 410,
        Window11 = 411,

        HalloweenPumpkins1 = 51,
        HalloweenPumpkins2 = 52,
        HalloweenSpiderweb1 = 53,

        ChristmasBanner1 = 60,
        ChristmasBanner2 = 61,
        ChristmasWreath1 = 62,
        ChristmasStar1 = 63,
        ChristmasTorch1 = 64,
        Stakes1 = 65,
        Shields1 = 66,
        GoldGargoyle = 67,

        TwinStatues1 = 68,
        Wings1 = 69,
        Wings2 = 70,
        CircleOrnament = 71,
        PrideFlag1 = 72,
    }
}
