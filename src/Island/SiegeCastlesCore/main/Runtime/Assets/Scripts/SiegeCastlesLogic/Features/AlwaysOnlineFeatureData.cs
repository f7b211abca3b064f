/*
 * Holds a data source and four show flags for store, kingdom, castle building and battle.
 */
using System;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct AlwaysOnlineFeatureData {
        public FeatureDataSource DataSource;
        public bool ShowInStore;
        public bool ShowInKingdom;
        public bool ShowInCastleBuilding;
        public bool ShowInBattle;
        

        /// <summary>
        /// Builds one line per field separated by Environment.NewLine, with a trailing comma on
        /// every line but the last; Feature.ToString embeds this text for its Global and Treatment
        /// entries.
        /// </summary>
        public override string ToString() {
            return "AlwaysOnlineFeatureData:" + Environment.NewLine +
                   "DataSource: " + DataSource.ToString() + "," + Environment.NewLine +
                   $"{nameof(ShowInStore)}: {ShowInStore},{Environment.NewLine}" +
                   $"{nameof(ShowInKingdom)}: {ShowInKingdom},{Environment.NewLine}" +
                   $"{nameof(ShowInCastleBuilding)}: {ShowInCastleBuilding},{Environment.NewLine}" +
                   $"{nameof(ShowInBattle)}: {ShowInBattle}";
        }
    }
}
