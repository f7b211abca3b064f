/*
 * Feature data holding a data source and an integer level for hiding the player level.
 */
using System;

namespace SiegeCastles
{
    public struct HidePlayerLevelFeatureData
    {
        public FeatureDataSource DataSource;
        public int HidePlayerLevel;

        /// <summary>
        /// Produces multi-line text; a level of 10 yields "HidePlayerLevel: 10," after the type
        /// name and DataSource lines.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(HidePlayerLevelFeatureData)}:{Environment.NewLine}" +
                   $"{nameof(DataSource)}: {DataSource}," + Environment.NewLine +
                   $"{nameof(HidePlayerLevel)}: {HidePlayerLevel}," + Environment.NewLine;
        }
    }
}
