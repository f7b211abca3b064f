/*
 * Defines why an interstitial ad is shown, with None as zero.
 */
namespace SiegeCastles
{
    public enum InterstitialAdSource
    {
        None = 0,
        ReturnToKingdom = 1,
        NextBattle = 2
    }
}
