/*
 * Thresholds and timings for showing a review request, together with the source of that data.
 */
using System;

namespace SiegeCastles
{
    public struct ReviewRequestFeatureData
    {
        public int MinimumCurrentWinStreakToShow;
        public int MinimumLevelToShow;
        public TimeSpan DurationFromFirstLoginToShow;
        public TimeSpan IntervalToShow;
        public int MinimumMatchCountToShow;
        public FeatureDataSource DataSource;

        /// <summary>
        /// TimeSpan fields print in their default format, so one day appears as 1.00:00:00, and
        /// every printed line ends with a comma and a newline.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(ReviewRequestFeatureData)}:{Environment.NewLine}" + 
                   $"{nameof(DataSource)}: {DataSource}," + Environment.NewLine +
                   $"{nameof(MinimumCurrentWinStreakToShow)}: {MinimumCurrentWinStreakToShow}," + Environment.NewLine +
                   $"{nameof(MinimumLevelToShow)}: {MinimumLevelToShow}," + Environment.NewLine +
                   $"{nameof(DurationFromFirstLoginToShow)}: {DurationFromFirstLoginToShow}," + Environment.NewLine +
                   $"{nameof(MinimumMatchCountToShow)}: {MinimumMatchCountToShow}," + Environment.NewLine;
        }
    }
}
