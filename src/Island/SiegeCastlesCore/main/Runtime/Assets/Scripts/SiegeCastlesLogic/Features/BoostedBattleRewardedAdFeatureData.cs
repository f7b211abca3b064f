/*
 * Carries a data source and a single Active flag; ToString lists both fields, ending with a
 * trailing comma and newline.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct BoostedBattleRewardedAdFeatureData {
        public FeatureDataSource DataSource;
        public bool Active;

        public override string ToString() {
            return "BoostedBattleRewardedAdFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(Active)}: {Active},{Environment.NewLine}";
        }
    }
}
