/*
 * Carries a data source and a RefillBread flag; ToString writes both on separate lines, leaving a
 * trailing comma and newline.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct BreadRefillFeatureData {
        public FeatureDataSource DataSource;
        public bool RefillBread;

        public override string ToString() {
            return "BreadRefillFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(RefillBread)}: {RefillBread},{Environment.NewLine}";
        }
    }
}
