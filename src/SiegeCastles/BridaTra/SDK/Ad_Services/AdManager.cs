using System;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Owns the advertisement service. Decides when interstitials are shown (the interstitial feature's battle
    /// interval and minimum time between ads; never for players who have bought something, since any purchase
    /// removes ads), shows rewarded ads on request and reports ad events to analytics.
    /// </summary>
    public class AdManager : ImmortalSingletonBase<AdManager>
    {
        public IAdvertisementService AdvertisementService { get; private set; }

        public bool RewardedAvailable => _initialized && AdvertisementService.RewardedAvailable;

        private bool _initialized;
        private DateTime _lastInterstitialShown = DateTime.MinValue;
        private int _battlesWithoutInterstitial;
        private RewardedRequest _pendingRewarded;

        private class RewardedRequest
        {
            public Action OnSucceed;
            public Action OnFail;
            public bool Rewarded;
            public bool Done;
        }

        private void Awake()
        {
            if (!InitializeSingleton(this))
            {
                return;
            }

            AdvertisementService = new StandInAdvertisementService();
        }

        /// <summary>Starts the advertisement service (after login, once privacy consent is known).</summary>
        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;

            AdvertisementService.AdShowStartSuccess += OnAdShowStartSuccess;
            AdvertisementService.AdShowStartFail += OnAdShowStartFail;
            AdvertisementService.AdLoadFailed += OnAdLoadFailed;
            AdvertisementService.AdClicked += OnAdClicked;
            AdvertisementService.AdRewardSuccess += OnAdRewardSuccess;

            AdvertisementService.SetGDPRConsent(GenericManager<SaveLoadManager>.Instance != null
                                                && GenericManager<SaveLoadManager>.Instance.IsPrivacyPolicyAccepted());
            AdvertisementService.Initialize();
        }

        public void ForceLoadInterstitial()
        {
            if (_initialized)
            {
                AdvertisementService.ForceLoadInterstitial();
            }
        }

        /// <summary>
        /// Counts one more occasion for an interstitial and shows one if the feature for
        /// <paramref name="source"/> allows it now. <paramref name="onClosed"/> runs when the game may go on
        /// (the ad was closed or no ad was due); <paramref name="onFailed"/> when a due ad could not be shown.
        /// </summary>
        public void AttemptToShowInterstitial(InterstitialAdSource source, Action onClosed = null, Action onFailed = null)
        {
            _battlesWithoutInterstitial++;

            bool hasPurchases = GenericManager<SaveLoadManager>.Instance != null
                                && GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases;
            BattleInterstitialFeatureData feature = GenericManager<FeatureManager>.Instance != null
                ? GenericManager<FeatureManager>.Instance.GetFeatureDefinition(source)
                : default(BattleInterstitialFeatureData);

            if (!_initialized || hasPurchases || !feature.ShouldShowAd(_lastInterstitialShown, _battlesWithoutInterstitial))
            {
                onClosed?.Invoke();
                return;
            }

            string sourceName = source.ToString();
            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdAttemptedToShow(AdvertisementType.Interstitial, sourceName, AdvertisementService.SdkName);

            if (!AdvertisementService.InterstitialAvailable)
            {
                GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdShowFailed(AdvertisementType.Interstitial, sourceName, "No interstitial loaded", AdvertisementService.SdkName);
                AdvertisementService.ForceLoadInterstitial();
                onFailed?.Invoke();
                return;
            }

            AdvertisementService.ShowInterstitial(new ShowAdOptions
            {
                Source = sourceName,
                OnClosed = onClosed,
                OnFailed = onFailed
            });
        }

        /// <summary>
        /// Shows a rewarded ad. <paramref name="rewardedAdDidSucceed"/> runs once the reward is earned,
        /// <paramref name="rewardedAdDidFail"/> when the ad failed or was closed without a reward, and
        /// <paramref name="rewardedAdIsNotAvailable"/> when there is no ad to show.
        /// </summary>
        public void ShowRewardedAd(RewardedAdSource source, Action rewardedAdDidSucceed, Action rewardedAdDidFail, Action rewardedAdIsNotAvailable)
        {
            string sourceName = source.ToString();

            if (!RewardedAvailable || (_pendingRewarded != null && !_pendingRewarded.Done))
            {
                Debug.Log($"Rewarded ad from {sourceName} is not available");
                rewardedAdIsNotAvailable?.Invoke();
                return;
            }

            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdAttemptedToShow(AdvertisementType.Rewarded, sourceName, AdvertisementService.SdkName);

            var request = new RewardedRequest { OnSucceed = rewardedAdDidSucceed, OnFail = rewardedAdDidFail };
            _pendingRewarded = request;

            AdvertisementService.ShowRewarded(new ShowAdOptions
            {
                Source = sourceName,
                OnClosed = () => CompleteRewarded(request, request.Rewarded),
                OnFailed = () => CompleteRewarded(request, false)
            });
        }

        private void CompleteRewarded(RewardedRequest request, bool rewarded)
        {
            if (request.Done)
            {
                return;
            }

            request.Done = true;
            if (rewarded)
            {
                request.OnSucceed?.Invoke();
            }
            else
            {
                request.OnFail?.Invoke();
            }
        }

        private void OnAdRewardSuccess((AdvertisementType Type, string PlacementId) ad)
        {
            if (ad.Type != AdvertisementType.Rewarded || _pendingRewarded == null || _pendingRewarded.Done)
            {
                return;
            }

            _pendingRewarded.Rewarded = true;
            CompleteRewarded(_pendingRewarded, true);
        }

        private void OnAdShowStartSuccess((AdvertisementType Type, string PlacementId) ad)
        {
            if (ad.Type == AdvertisementType.Interstitial)
            {
                _lastInterstitialShown = TimeManager.GetCurrentTime();
                _battlesWithoutInterstitial = 0;
            }

            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdShown(ad.Type, ad.PlacementId, AdvertisementService.SdkName);
        }

        private void OnAdShowStartFail((AdvertisementType Type, string PlacementId, string ErrorText) ad)
        {
            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdShowFailed(ad.Type, ad.PlacementId, ad.ErrorText, AdvertisementService.SdkName);
        }

        private void OnAdLoadFailed((AdvertisementType Type, string PlacementId) ad)
        {
            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdFailedToLoad(ad.Type, $"Ad for placement {ad.PlacementId} failed to load", AdvertisementService.SdkName);
        }

        private void OnAdClicked((AdvertisementType Type, string PlacementId) ad)
        {
            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsAdvertisementClicked(ad.Type, ad.PlacementId, AdvertisementService.SdkName);
        }
    }
}
