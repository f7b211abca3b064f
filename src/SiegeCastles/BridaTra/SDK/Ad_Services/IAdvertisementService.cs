/*
 * Declares the contract for an advertisement service. It exposes the SDK name, GDPR consent and
 * whether rewarded or interstitial ads are available. Callers subscribe to lifecycle events, and
 * each event carries a tuple of the ad type and placement id. Its methods initialize the service,
 * set consent, show or load ads and log state.
 */
using System;

namespace SiegeCastles
{
    public interface IAdvertisementService
    {
        // Properties
        string SdkName { get; }

        bool GDPRConsent { get; }

        bool RewardedAvailable { get; }

        bool InterstitialAvailable { get; }

        // Events
        event Action<(AdvertisementType Type, string PlacementId)> AdReady;

        event Action<(AdvertisementType Type, string PlacementId)> AdLoadFailed;

        event Action<(AdvertisementType Type, string PlacementId)> AdShowStartSuccess;

        event Action<(AdvertisementType Type, string PlacementId)> AdRewardSuccess;

        /// <summary>
        /// This is the only event whose tuple has a third element, the error text.
        /// </summary>
        event Action<(AdvertisementType Type, string PlacementId, string ErrorText)> AdShowStartFail;

        event Action<(AdvertisementType Type, string PlacementId)> AdClicked;

        event Action<(AdvertisementType Type, string PlacementId)> AdClosed;

        event Action<(AdvertisementType Type, string PlacementId)> AdOpened;

        // Methods
        void SetGDPRConsent(bool state);

        void Initialize();
        
        /// <summary>
        /// When options is omitted, the method receives default(ShowAdOptions).
        /// </summary>
        void ShowInterstitial(ShowAdOptions options = default);

        void ShowRewarded(ShowAdOptions options = default);

        void ForceLoadInterstitial();

        void LogState();
    }
}
