/*
 * Lists in-app purchase product identifiers, each with an explicit value. Because the values are
 * not positional, reordering members leaves them unchanged.
 */
namespace SiegeCastles
{
    /// <summary>
    /// Contracts for IAP package
    /// </summary>
    public enum IAPProduct
    {
        None = 0,
        IslandWinterTheme = 1,
        WoodBlock5 = 2,
        StoneBlock3 = 3,
        IronBlock1 = 4,
        CrystalBlock1 = 5,
        HardCurrencyPackSmall1 = 6,
        HardCurrencyPackSmall2 = 7,
        HardCurrencyPackMedium1 = 8,
        HardCurrencyPackMedium2 = 9,
        HardCurrencyPackLarge1 = 10,
        HardCurrencyPackLarge2 = 11,
        HardCurrencyPackLarge3 = 12,
        HardCurrencyPackLarge4 = 13,
        IslandAutumnTheme = 14,
        AvatarHalloween1 = 15,
        AvatarHalloween2 = 16,
        HalloweenBundle1 = 17,
        HalloweenBundle2 = 18,
        /// <summary>
        /// Values jump from 18 to 50 here and again later to 60 and 70. The numbers in these gaps
        /// belong to no member.
        /// </summary>
        StarterBundle1 = 50,
        BetaPioneerAvatar = 51,
        AvatarHoodedQueen1 = 52,
        AvatarYoungKing1 = 53,
        FollowUpBundle1 = 60,
        FollowUpBundle2 = 61,
        FollowUpBundle3 = 62,
        AvatarViking1 = 63,
        /// <summary>
        /// The New variants get their own values, 64 through 68, and do not reuse 50 or 60 to 62.
        /// </summary>
        FollowUpBundle1New = 64,
        FollowUpBundle2New = 65,
        FollowUpBundle3New = 66,
        StarterBundleNew = 67,
        FollowUpBundle4New = 68,
        EasterBundle1 = 70,
        PrideBundle1 = 71,
        WinterBundle = 72
    }
}
