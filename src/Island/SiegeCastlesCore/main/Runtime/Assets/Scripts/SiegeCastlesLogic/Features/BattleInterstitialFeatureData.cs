/*
 * Holds interstitial ad settings and decides from the last show time and the ad-free battle count
 * whether an ad is due; a default instance, as Feature returns when disabled, never shows one.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    [System.Serializable]
    public struct BattleInterstitialFeatureData {
        public FeatureDataSource DataSource;
        public int BattleInterval;
        public int MinimumIntervalSeconds;
        public bool ShowAds;
        public override string ToString() {
            return "BattleInterstitialFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(BattleInterval)}: {BattleInterval},{Environment.NewLine}" +
                    $"{nameof(ShowAds)}: {ShowAds},{Environment.NewLine}" +
                    $"{nameof(MinimumIntervalSeconds)}: {MinimumIntervalSeconds}";
        }

        private bool IsOnCooldown(DateTime lastShownAdTimestamp) {
            // An exact match counts as off cooldown; e.g. with 60 seconds, an ad last shown 30
            // seconds ago is still on cooldown.
            return lastShownAdTimestamp.AddSeconds(MinimumIntervalSeconds) > TimeManager.GetCurrentTime();
        }

        public bool ShouldShowAd(DateTime lastShownAdTimestamp, int battlesWithoutAd) {
            // battlesWithoutAd must reach BattleInterval; with an interval of 3, the third ad-free
            // battle qualifies.
            return ShowAds &&
                !IsOnCooldown(lastShownAdTimestamp) &&
                    !(battlesWithoutAd < BattleInterval);
        }

    }
}
