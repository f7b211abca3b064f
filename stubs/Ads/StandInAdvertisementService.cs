// Stand-in for the ad mediation SDK behind IAdvertisementService (ironSource in the shipped game): ads load at once,
// a shown ad plays out on the next frame and reports its outcome through the interface's events
// (rewarded: opened, show started, rewarded, closed; interstitial: opened, show started, closed) and through the
// ShowAdOptions callbacks (OnClosed when the ad closed, OnFailed when it could not be shown); then the next ad is loaded.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace SiegeCastles
{
    public class StandInAdvertisementService : IAdvertisementService
    {
        const string DefaultInterstitialPlacement = "DefaultInterstitial";
        const string DefaultRewardedPlacement = "DefaultRewardedVideo";

        bool _initialized;
        bool _showing;

        public string SdkName => "StandInAds";

        public bool GDPRConsent { get; private set; }

        public bool RewardedAvailable { get; private set; }

        public bool InterstitialAvailable { get; private set; }

        public event Action<(AdvertisementType Type, string PlacementId)> AdReady;
        public event Action<(AdvertisementType Type, string PlacementId)> AdShowStartSuccess;
        public event Action<(AdvertisementType Type, string PlacementId)> AdRewardSuccess;
        public event Action<(AdvertisementType Type, string PlacementId, string ErrorText)> AdShowStartFail;
#pragma warning disable CS0067 // the stand-in's ads never fail to load and are never clicked
        public event Action<(AdvertisementType Type, string PlacementId)> AdLoadFailed;
        public event Action<(AdvertisementType Type, string PlacementId)> AdClicked;
#pragma warning restore CS0067
        public event Action<(AdvertisementType Type, string PlacementId)> AdClosed;
        public event Action<(AdvertisementType Type, string PlacementId)> AdOpened;

        public void SetGDPRConsent(bool state)
        {
            GDPRConsent = state;
        }

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            Debug.Log("[Ads] " + SdkName + " initialized");
            Load(AdvertisementType.Rewarded);
            Load(AdvertisementType.Interstitial);
        }

        public void ShowInterstitial(ShowAdOptions options = default)
        {
            Show(AdvertisementType.Interstitial, options, DefaultInterstitialPlacement);
        }

        public void ShowRewarded(ShowAdOptions options = default)
        {
            Show(AdvertisementType.Rewarded, options, DefaultRewardedPlacement);
        }

        public void ForceLoadInterstitial()
        {
            if (_initialized)
            {
                Load(AdvertisementType.Interstitial);
            }
        }

        public void LogState()
        {
            Debug.Log($"[Ads] {SdkName}: initialized {_initialized}, rewarded available {RewardedAvailable}, " +
                      $"interstitial available {InterstitialAvailable}, GDPR consent {GDPRConsent}");
        }

        void Load(AdvertisementType type)
        {
            string placement = type == AdvertisementType.Rewarded ? DefaultRewardedPlacement : DefaultInterstitialPlacement;
            SetAvailable(type, true);
            AdReady?.Invoke((type, placement));
        }

        void SetAvailable(AdvertisementType type, bool available)
        {
            if (type == AdvertisementType.Rewarded)
            {
                RewardedAvailable = available;
            }
            else
            {
                InterstitialAvailable = available;
            }
        }

        void Show(AdvertisementType type, ShowAdOptions options, string defaultPlacement)
        {
            string placement = options != null && !string.IsNullOrEmpty(options.Source) ? options.Source : defaultPlacement;
            bool available = type == AdvertisementType.Rewarded ? RewardedAvailable : InterstitialAvailable;
            string error = !_initialized ? "not initialized" : _showing ? "an ad is already showing" : !available ? "no ad loaded" : null;
            if (error != null)
            {
                Debug.LogWarning($"[Ads] {type} ad at {placement} could not be shown: {error}");
                AdShowStartFail?.Invoke((type, placement, error));
                options?.OnFailed?.Invoke();
                return;
            }

            _showing = true;
            SetAvailable(type, false);
            Engine.Post(() =>
            {
                Debug.Log($"[Ads] {type} ad shown at {placement}");
                AdOpened?.Invoke((type, placement));
                AdShowStartSuccess?.Invoke((type, placement));
                if (type == AdvertisementType.Rewarded)
                {
                    AdRewardSuccess?.Invoke((type, placement));
                }

                _showing = false;
                AdClosed?.Invoke((type, placement));
                options?.OnClosed?.Invoke();
                Load(type);
            });
        }
    }
}
