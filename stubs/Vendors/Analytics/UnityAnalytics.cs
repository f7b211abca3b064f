// Stand-in for Unity Analytics (UnityEngine.Analytics): logs each event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static bool initializeOnStartup { get; set; } = true;

        public static AnalyticsResult ResumeInitialization()
        {
            Debug.Log("[UnityAnalytics] initialization resumed");
            return AnalyticsResult.Ok;
        }

        internal static AnalyticsResult Record(string name, IDictionary<string, object> eventData)
        {
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            string unityEvent = name + "(" + values + ")";
            Debug.Log("[UnityAnalytics] " + unityEvent);
            return AnalyticsResult.Ok;
        }
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult LevelStart(string levelName, int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Analytics.Record("level_start", WithLevel(levelName, levelIndex, eventData));
        }

        public static AnalyticsResult LevelComplete(string levelName, int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Analytics.Record("level_complete", WithLevel(levelName, levelIndex, eventData));
        }

        public static AnalyticsResult LevelQuit(string levelName, int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Analytics.Record("level_quit", WithLevel(levelName, levelIndex, eventData));
        }

        static IDictionary<string, object> WithLevel(string levelName, int levelIndex, IDictionary<string, object> eventData)
        {
            var data = new Dictionary<string, object> { { "level_name", levelName }, { "level_index", levelIndex } };
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    data[pair.Key] = pair.Value;
                }
            }

            return data;
        }
    }
}
