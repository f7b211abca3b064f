/*
 * Defines the job-related enums: job identifiers, job types, reward types, reward modes, job
 * states and job modes. Most members have explicit values, and related members share a numeric
 * range. JobRewardType is the exception, because after None its members take implicit values.
 */
namespace SiegeCastles
{
    public enum JobIdentifier
    {
        NotInUse = 0,
        /// <summary>
        /// None and Undefined are aliases of NotInUse, so all three names parse to the same value,
        /// 0.
        /// </summary>
        None = NotInUse,
        Undefined = NotInUse,

        // farm
        FarmJobFast1 = 1,    
        /// <summary>
        /// Farm jobs come in triples of Fast, Medium and Slow per number. For example, FarmJobSlow2
        /// is (2-1)*3+3 = 6.
        /// </summary>
        FarmJobMedium1 = 2,
        FarmJobSlow1 = 3,

        FarmJobFast2 = 4,
        FarmJobMedium2 = 5,
        FarmJobSlow2 = 6,

        FarmJobFast3 = 7,
        FarmJobMedium3 = 8,
        FarmJobSlow3 = 9,

        // misc
        FarmersFenceAffair = 1001,
        /// <summary>
        /// The misc and tavern identifiers run without gaps from 1001 to 1035.
        /// </summary>
        PenetratingForestForWood = 1002,
        AlchemistsRefinery = 1003,
        WildSwordsman = 1004,
        BlacksmithsFurnace = 1005,
        JunkyardCleanup = 1006,

        // tavern
        AnEveningInTheTavern = 1007,
        RepairingTheTemple = 1008,
        ArchersNewArrows = 1009,
        MerchantsWares = 1010,
        Innovation = 1011,
        SiegeWeaponChampionship = 1012,
        TattooedMan = 1013,
        HeartLikeARave = 1014,
        WatchingTheWinds = 1015,
        TheValley = 1016,
        ElderlyScholar = 1017,
        OceanOfAThousandIslands = 1018,
        WeveStruckAMoonshard = 1019,
        DirtyDeedsDoneDirtCheap = 1020,
        BreadAndCircuses = 1021,
        TheBardsCollege = 1022,
        AnIslandCloseBy = 1023,
        AGardenOfRoses = 1024,
        AMasterGladiator1 = 1025,
        AMasterGladiator2 = 1026,
        AMasterGladiator3 = 1027,
        TheBurningHeart = 1028,
        TheCave = 1029,
        TheSmugglersDen = 1030,
        PublicRenovations = 1031,
        ExplosionInTheNight = 1032,
        PenetratingForestForWood2 = 1033,
        PenetratingForestForWood3 = 1034,
        PenetratingForestForWood4 = 1035,

        // town
        TownJobFast1 = 2001,
        TownJobMedium1 = 2002,
        TownJobSlow1 = 2003,

        TownJobFast2 = 2004,
        TownJobMedium2 = 2005,
        TownJobSlow2 = 2006,

        TownJobFast3 = 2007,
        TownJobMedium3 = 2008,
        TownJobSlow3 = 2009
    }

    public enum JobType
    {
        NotDefinedYet = 0,
        BuildingTierUpgrade = 1,
        BuildingSubTierUpgrade = 2,

        /// <summary>
        /// The hundreds digit gives the building family: 1 for farm, 2 for town and 3 for tavern.
        /// The last digit gives the tier, for example TavernTier2 is 302.
        /// </summary>
        FarmTier1 = 101,
        FarmTier2 = 102,
        FarmTier3 = 103,

        TownTier1 = 201,
        TownTier2 = 202,
        TownTier3 = 203,

        TavernTier1 = 301,
        TavernTier2 = 302,
        TavernTier3 = 303
    }

    /// <summary>
    /// Used for Random rewards
    /// </summary>
    public enum JobRewardType
    {
        /// <summary>
        /// Because None is -1, the implicit members count up from 0. GoldReward is 0, ScrapReward
        /// is 6 and JobFailReward is 7.
        /// </summary>
        None = -1,

        // Standard drops
        GoldReward,
        GemsReward,
        ChestPointsReward,
        SpiritPointsReward,
        JobRewardItems,
        ExperienceReward,

        // Unhappy outcome
        ScrapReward,
        JobFailReward,
    }

    public enum JobRewardMode
    {
        None = 0,
        Normal = 1,
        Tavern = 2
    }

    public enum JobState
    {
        /// <summary>
        /// Only None has value 0, so a default JobState reads as None.
        /// </summary>
        None = 0,
        Build = 1,
        Upgrade = 2,
        CantUpgrade = 3,
        TierUpgradeAvailable = 4,
    }

    public enum JobMode
    {
        None = 0,
        Normal = 1,
        Weighted = 2
    }
}
