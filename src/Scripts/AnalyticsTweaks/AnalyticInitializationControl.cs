using UnityEngine;
using UnityEngine.Analytics;

namespace SiegeCastles
{
    /* Turns off Unity Analytics initialization on startup from code, before the first scene loads */
    internal class AnalyticInitializationControl : MonoBehaviour
    {
        private static bool _disabledAnalytics;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void OnBeforeSceneLoadRuntimeMethod()
        {
            // The static flag makes only the first call in a session set the flag.
            if (_disabledAnalytics)
            {
                return;
            }

            _disabledAnalytics = true;
            Analytics.initializeOnStartup = false;
        }
    }
}
