/*
 * Pairs a global definition, which carries a status and data, with an optional treatment value and
 * resolves which data is active; default(TFeature) stands for no data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Semver;
using UnityEngine;

namespace SiegeCastles {
    public struct Feature<TFeature> where TFeature : struct {
        public string Id;
        public FeatureDefinition<TFeature> GlobalFeatureDefinition;
        public TFeature TreatmentFeatureDefinition;

        public TFeature GetActiveFeatureDefinition() {
            switch (GlobalFeatureDefinition.Status) {
                case FeatureStatus.Enabled:
                    return GlobalFeatureDefinition.Data;
                case FeatureStatus.Disabled:
                    return default(TFeature);
                case FeatureStatus.TreatmentOrEnabled:
                    // A treatment whose every field equals its default counts as absent, so the
                    // global data is used; e.g. a ChestRerollFeatureData treatment with
                    // RerollCount 0 and a default DataSource falls back to global.
                    return EqualityComparer<TFeature>.Default.Equals(TreatmentFeatureDefinition, default(TFeature))
                        ? GlobalFeatureDefinition.Data
                        : TreatmentFeatureDefinition;
                case FeatureStatus.TreatmentOrDisabled:
                    // Unlike the case above, this returns the treatment even when it is default.
                    return TreatmentFeatureDefinition;
            }

            // Any other status value yields default data.
            return default(TFeature);
        }

        public override string ToString() {
            return "Feature:" + Environment.NewLine +
                   "Name: " + Id + Environment.NewLine + Environment.NewLine +
                   $"Type: {typeof(TFeature).Name}{Environment.NewLine}{Environment.NewLine}" +
                   $"Feature status: {GlobalFeatureDefinition.Status}{Environment.NewLine}{Environment.NewLine}" +
                   $"Global: {GlobalFeatureDefinition.Data}{Environment.NewLine}{Environment.NewLine}" +
                   $"Treatment: {(EqualityComparer<TFeature>.Default.Equals(TreatmentFeatureDefinition, default(TFeature)) ? "None" : TreatmentFeatureDefinition.ToString())}";
        }
    }
}
