/*
 * Feature data holding a data source and a flag for skipping the story.
 */
using System;

namespace SiegeCastles
{
    public struct SkipStoryFeatureData
    {
        public FeatureDataSource DataSource;
        public bool SkipStory;

        /// <summary>
        /// Produces multi-line text; a true flag yields "SkipStory: True," because bool prints
        /// capitalized.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(SkipStoryFeatureData)}:{Environment.NewLine}" +
                   $"{nameof(DataSource)}: {DataSource}," + Environment.NewLine +
                   $"{nameof(SkipStory)}: {SkipStory}," + Environment.NewLine;
        }
    }
}
