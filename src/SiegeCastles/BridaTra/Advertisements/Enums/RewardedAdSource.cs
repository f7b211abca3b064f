namespace SiegeCastles
{
    // Where a rewarded ad is shown from (the PlayAdOn* buttons).
    public enum RewardedAdSource
    {
        None = 0,
        BoostedBattle = 1,
        BreadRefill = 2,
        ChestRewardSlot = 3,
        GauntletContinue = 4,
        GoldOffer = 5
    }
}
