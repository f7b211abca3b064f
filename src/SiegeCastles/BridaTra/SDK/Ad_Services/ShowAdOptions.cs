using System;

namespace SiegeCastles
{
    /// <summary>
    /// What to show an ad for and whom to tell how it went.
    /// </summary>
    public class ShowAdOptions
    {
        /// <summary>Where in the game the ad is shown (an InterstitialAdSource/RewardedAdSource name); used as placement.</summary>
        public string Source;

        /// <summary>Called when the ad was shown and has been closed.</summary>
        public Action OnClosed;

        /// <summary>Called when the ad could not be shown.</summary>
        public Action OnFailed;
    }
}
