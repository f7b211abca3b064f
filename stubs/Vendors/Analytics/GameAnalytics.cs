// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): logs each event.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start = 1, Complete = 2 }

    public enum GAResourceFlowType { Source = 1, Sink = 2 }

    public enum GAErrorSeverity { Warning = 3 }

    public enum GAAdAction { Undefined = 0, Clicked = 1, Show = 2, FailedShow = 3, Request = 5 }

    public enum GAAdType { RewardedVideo = 2, Interstitial = 4 }

    public class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("[GameAnalytics] initialized");
        }

        public static void SetCustomDimension01(string customDimension)
        {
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
