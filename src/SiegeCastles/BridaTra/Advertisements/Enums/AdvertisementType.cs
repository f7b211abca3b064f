namespace SiegeCastles
{
    public enum AdvertisementType
    {
        Interstitial = 0,
        Rewarded = 1
    }
}
