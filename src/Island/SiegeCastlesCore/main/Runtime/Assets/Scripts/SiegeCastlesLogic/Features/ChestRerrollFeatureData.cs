/*
 * Carries a data source and an integer RerollCount, zero in a default instance; ToString lists
 * both with a trailing comma and newline.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct ChestRerollFeatureData {
        public FeatureDataSource DataSource;
        public int RerollCount;

        public override string ToString() {
            return "ChestRerollFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(RerollCount)}: {RerollCount},{Environment.NewLine}";
        }
    }
}
