/*
 * Carries a data source and the RewardUnlockType to use; ToString lists both, ending in a newline
 * without a comma.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct ChestRewardUnlockFeatureData {
        public FeatureDataSource DataSource;
        public RewardUnlockType UnlockType;

        public override string ToString() {
            return "ChestRewardUnlockFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(UnlockType)}: {UnlockType}{Environment.NewLine}";
        }

        /// <summary>
        /// Returns the stored field unchanged.
        /// </summary>
        public RewardUnlockType GetUnlockType() {
            return UnlockType;
        }
    }
}
