/*
 * Feature data for gauntlet continues, holding its data source and a continue count.
 */
using System;

namespace SiegeCastles
{
    public struct GauntletContinueFeatureData
    {
        public FeatureDataSource DataSource;
        public int ContinueCount;

        /// <summary>
        /// Produces multi-line text; a count of 3 yields the line "ContinueCount: 3," after the
        /// type name and DataSource lines.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(GauntletContinueFeatureData)}:{Environment.NewLine}" +
                   $"{nameof(DataSource)}: {DataSource}," + Environment.NewLine +
                   $"{nameof(ContinueCount)}: {ContinueCount}," + Environment.NewLine;
        }
    }
}
