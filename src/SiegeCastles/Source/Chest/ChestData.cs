/*
 * Enumerations for chest kind, product, reward position, claim method and reward contents.
 */
namespace SiegeCastles
{
    public enum ChestType
    {
        Normal = 0,
        HardCurrency = 1,
        Rewarded = 2,

        /// <summary>
        /// Videoad aliases Rewarded (2). Aliases share a value, so a stored number cannot tell the
        /// two names apart.
        /// </summary>
        Videoad = Rewarded,
    }

    public enum ChestProduct
    {
        None,
        Class1,
        Class2,
        Class3,
        Class4
    }

    public enum ChestRewardPosition
    {
        Left,
        Middle,
        Right
    }

    public enum ChestRewardClaimType
    {
        Free,
        Ad,
        HardCurrency,
        Tutorial,

        /// <summary>
        /// These names alias Free (0), Ad (1) and HardCurrency (2).
        /// </summary>
        GoldReward = Free,
        AdReward = Ad,
        HardCurrencyReward = HardCurrency,
    }

    public enum ChestRewardType
    {
        /// <summary>
        /// Implicit values run from None 0 to MainQuestFragment 15. The explicit 16 and 17 continue
        /// that count, so ResourceScrap is 21.
        /// </summary>
        None,
        ArcaneShield,
        Ballista,
        Cannon,
        Catapult,
        CrystalRoom,
        Footmen,
        IronRoom,
        StoneRoom,
        Trebuchet,
        WoodRoom,
        BlackHole,
        PhantomLantern,
        Pikemen,
        Archers,
        MainQuestFragment,

        StarCaller = 16,

        ResourceGold = 17,
        ResourceChestPoints,
        ResourceExperience,
        ResourceSpiritPoints,
        ResourceScrap,

        /// <summary>
        /// Each Element name below aliases its Elemental member, 50 to 52.
        /// </summary>
        FireElemental = 50,
        ElectricElemental = 51,
        ArcaneElemental = 52,
        FireElement = FireElemental,
        ElectricElement = ElectricElemental,
        ArcaneElement = ArcaneElemental,

        #region Decorations

        Decoration = 100,

        /// <summary>
        /// Most decoration rewards sit 100 above the same-named Decoration value, for example
        /// Banner1 is 11 there and 111 here.
        /// </summary>
        Banner1 = 111,
        Banner2 = 112,
        Banner3 = 113,
        Banner4 = 114,
        BannerAlpha = 115,
        BannerBeta = 116,

        Statue1 = 121,
        Statue2 = 122,

        Vines1 = 131,
        Vines2 = 132,

        Window1 = 141,
        Window2 = 142,
        Window3 = 143,
        Window4 = 144,
        Window5 = 145,
        Window6 = 146,
        Window7 = 147,
        Window8 = 148,
        Window9 = 149,

        Window10 = 410,
        Window11 = 411,

        HalloweenPumpkins1 = 151,
        HalloweenPumpkins2 = 152,
        HalloweenSpiderweb1 = 153,

        ChristmasBanner1 = 160,
        ChristmasBanner2 = 161,
        ChristmasWreath1 = 162,
        ChristmasStar1 = 163,
        ChristmasTorch1 = 164,
        Stakes1 = 165,
        Shields1 = 166,
        GoldGargoyle = 167,

        TwinStatues1 = 168,
        Wings1 = 169,
        Wings2 = 170,
        CircleOrnament = 171,

        #endregion
    }
}
