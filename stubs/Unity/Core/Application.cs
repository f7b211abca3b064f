// Stand-in for UnityEngine.Application / Screen / SystemInfo / SleepTimeout and the enums they use, for a headless player whose data live in Engine.DataFolder.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10, French = 14, German = 15
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action<string> deepLinkActivated;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        [ThreadStatic] private static bool s_InLogCallback;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (s_InLogCallback) return;
            s_InLogCallback = true;
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Exception] in logMessageReceived: " + e);
            }
            finally { s_InLogCallback = false; }
        }

        public static string persistentDataPath => Engine.DataFolder;
        public static bool isMobilePlatform => false;

        public static string version { get; set; } = "1.7.0";
        public static string identifier { get; set; } = "com.dalbetro.siegecastles";
        public static string absoluteURL { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            Debug.Log("Application.Quit(" + exitCode + ")");
            Lifecycle.BroadcastApplicationMessage("OnApplicationQuit", null);
            quitting?.Invoke();
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void SetFocus(bool focus)
        {
            focusChanged?.Invoke(focus);
            Lifecycle.BroadcastApplicationMessage("OnApplicationFocus", focus);
            Lifecycle.BroadcastApplicationMessage("OnApplicationPause", !focus);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        private static string s_Folder;
        private static string s_Id;

        /// <summary>A GUID kept in a file of the data folder: stable for one data folder, new for another.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Engine.DataFolder;
                if (s_Id != null && s_Folder == folder) return s_Id;
                string file = Path.Combine(folder, "device-id.txt");
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, id);
                }
                s_Folder = folder;
                s_Id = id;
                return id;
            }
        }
    }
}
