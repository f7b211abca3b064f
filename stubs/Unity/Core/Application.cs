// Stand-in for UnityEngine.Application / Screen / SystemInfo / SleepTimeout and the enums they use, for a headless player whose data live in Engine.DataFolder.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hindi = 43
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
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Engine.DataFolder, "cache")).FullName;
        public static string dataPath => Path.Combine(Engine.DataFolder, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string version { get; set; } = "1.7.0";
        public static string identifier { get; set; } = "com.dalbetro.siegecastles";
        public static string productName { get; set; } = "Siege Castles";
        public static string companyName { get; set; } = "Dalbetro";
        public static string unityVersion => "2020.3.0f1";
        public static string installerName => "com.android.vending";
        public static string absoluteURL { get; set; } = "";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; private set; } = true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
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

        /// <summary>Stand-in entry: a deep link arriving (absoluteURL is set and deepLinkActivated raised).</summary>
        internal static void ActivateDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        internal static void SetFocus(bool focus)
        {
            isFocused = focus;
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

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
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

        public static string deviceModel => "StandIn Device";
        public static string deviceName => "StandIn";
        public static string operatingSystem => "Linux (stand-in)";
        public static int systemMemorySize => 4096;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Null Device";
    }
}
