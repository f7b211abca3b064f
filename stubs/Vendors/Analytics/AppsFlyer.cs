// Stand-in for the AppsFlyer SDK (AppsFlyerSDK): logs each in-app event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    /// <summary>The AppsFlyer in-app event names and keys (values as in the SDK, the typo included).</summary>
    public static class AFInAppEvents
    {
        public const string LEVEL = "af_level";
        public const string SCORE = "af_score";
        public const string SUCCESS = "af_success";
        public const string REGSISTRATION_METHOD = "af_registration_method";
        public const string TUTORIAL_ID = "af_tutorial_id";
        public const string LEVEL_ACHIEVED = "af_level_achieved";
        public const string COMPLETE_REGISTRATION = "af_complete_registration";
        public const string LOGIN = "af_login";
        public const string TUTORIAL_COMPLETION = "af_tutorial_completion";
    }

    public class AppsFlyer
    {
        public static void sendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
            string afEvent = eventName + "(" + values + ")";
            Debug.Log("[AppsFlyer] " + afEvent);
        }
    }
}
