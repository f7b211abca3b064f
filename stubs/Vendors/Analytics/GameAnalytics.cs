// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): logs each event.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public enum GAErrorSeverity { Undefined = 0, Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }

    public enum GAAdAction { Undefined = 0, Clicked = 1, Show = 2, FailedShow = 3, RewardReceived = 4, Request = 5, Loaded = 6 }

    public enum GAAdType { Undefined = 0, Video = 1, RewardedVideo = 2, Playable = 3, Interstitial = 4, OfferWall = 5, Banner = 6 }

    public class GameAnalytics
    {
        public static bool Initialized { get; private set; }
        public static string CustomDimension01 { get; private set; }

        public static void Initialize()
        {
            Initialized = true;
            Debug.Log("[GameAnalytics] initialized");
        }

        public static void SetCustomDimension01(string customDimension)
        {
            CustomDimension01 = customDimension;
            Debug.Log("[GameAnalytics] custom dimension 01 = " + customDimension);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("Design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design:" + eventName + ":" + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Record("Progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource:" + flowType + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId);
        }

        public static void NewAdEvent(GAAdAction adAction, GAAdType adType, string adSdkName, string adPlacement)
        {
            Record("Ad:" + adAction + ":" + adType + ":" + adSdkName + ":" + adPlacement);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Record("Error:" + severity + ":" + message);
        }

        static void Record(string gaEvent)
        {
            Debug.Log("[GameAnalytics] " + gaEvent);
        }
    }
}
