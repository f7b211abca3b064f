/*
 * Carries a data source and an ExtraFarmJob flag, false by default; ToString lists both, ending in
 * a trailing comma and newline.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct ExtraFarmJobFeatureData {
        public FeatureDataSource DataSource;
        public bool ExtraFarmJob;

        public override string ToString() {
            return "ExtraFarmJobFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(ExtraFarmJob)}: {ExtraFarmJob},{Environment.NewLine}";
        }
    }
}
