/*
 * Carries a data source and an integer RewardAmount, zero by default; ToString lists both, ending
 * in a trailing comma and newline.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct BreadRewardedAdFeatureData {
        public FeatureDataSource DataSource;
        public int RewardAmount;

        public override string ToString() {
            return "BreadRewardedAdFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(RewardAmount)}: {RewardAmount},{Environment.NewLine}";
        }
    }
}
