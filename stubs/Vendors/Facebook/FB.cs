// Stand-in for the Facebook SDK (Facebook.Unity): Init calls back on a later frame; nobody is signed in.
// App events are recorded in FB.AppEvents and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        /// <summary>Every app event logged, as "name:value(key=value, ...)".</summary>
        public static readonly List<string> AppEvents = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                Debug.Log("[Facebook] initialized");
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] app activated");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            string appEvent = logEvent + ":" + valueToSum + "(" + values + ")";
            AppEvents.Add(appEvent);
            Debug.Log("[Facebook] " + appEvent);
        }
    }
}
