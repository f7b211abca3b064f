/*
 * Enumerations for feature data source and status, plus a generic struct pairing feature data with
 * its status.
 */
namespace SiegeCastles
{
    public enum FeatureDataSource
    {
        None,
        Backup,
        Global,
        Treatment,
    }

    public enum FeatureStatus
    {
        None,
        Enabled,
        Disabled,
        TreatmentOrEnabled,
        TreatmentOrDisabled,
    }

    /// <summary>
    /// The struct constraint makes Data a value type, so it is never null. A default instance has
    /// Status None.
    /// </summary>
    public struct FeatureDefinition<TFeature> where TFeature : struct
    {
        #region Fields

        public TFeature Data;
        public FeatureStatus Status;

        #endregion
    }
}
