// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers (Engine.RegisterScene); LoadScene runs at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public string name => Scenes.NameOf(m_Handle);
        public int buildIndex => Scenes.BuildIndexOf(m_Handle);
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public bool Equals(Scene other) => other.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(Scenes.ActiveHandle);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Scenes.RequestLoad(sceneName, mode, null);

        internal static void RaiseSceneLoaded(Scene s, LoadSceneMode m)
        {
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(s, m); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseSceneUnloaded(Scene s)
        {
            if (sceneUnloaded == null) return;
            foreach (Action<Scene> h in sceneUnloaded.GetInvocationList())
            {
                try { h(s); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseActiveSceneChanged(Scene a, Scene b)
        {
            if (activeSceneChanged == null) return;
            foreach (Action<Scene, Scene> h in activeSceneChanged.GetInvocationList())
            {
                try { h(a, b); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.SceneManagement;

    internal static class Scenes
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal const int PrefabHandle = -2;

        private static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<int, string> s_Loaded = new Dictionary<int, string>();
        private static int s_NextHandle = 1;
        internal static int ActiveHandle;
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        static Scenes() => Reset();

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            ActiveHandle = s_NextHandle++;
            s_Loaded[ActiveHandle] = "";
        }

        internal static int ActiveHandleForNewObjects => ActiveHandle;

        internal static void Register(string name, Action build)
        {
            for (int i = 0; i < s_Registered.Count; i++)
                if (s_Registered[i].Key == name) { s_Registered[i] = new KeyValuePair<string, Action>(name, build); return; }
            s_Registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return "DontDestroyOnLoad";
            return s_Loaded.TryGetValue(handle, out var n) ? n : "";
        }

        internal static int BuildIndexOf(int handle)
        {
            string n = NameOf(handle);
            for (int i = 0; i < s_Registered.Count; i++) if (s_Registered[i].Key == n) return i;
            return -1;
        }

        internal static bool RequestLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (FindBuilder(name) == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_Pending.Add((name, mode, op));
            return true;
        }

        private static Action FindBuilder(string name)
        {
            foreach (var kv in s_Registered) if (kv.Key == name) return kv.Value;
            return null;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_Pending.Count == 0) return;
            var pending = s_Pending.ToArray();
            s_Pending.Clear();
            RuntimeInitialize.BeforeFirstSceneLoad();
            foreach (var (name, mode, op) in pending)
            {
                var old = new Scene(ActiveHandle);
                if (mode == LoadSceneMode.Single)
                {
                    Engine.DestroySceneObjects();
                    foreach (var h in new List<int>(s_Loaded.Keys)) SceneManager.RaiseSceneUnloaded(new Scene(h));
                    s_Loaded.Clear();
                }
                int handle = s_NextHandle++;
                s_Loaded[handle] = name;
                int previousActive = ActiveHandle;
                ActiveHandle = handle;
                Engine.BuildDeferred(FindBuilder(name));
                if (mode == LoadSceneMode.Additive && s_Loaded.ContainsKey(previousActive)) ActiveHandle = previousActive;
                var scene = new Scene(handle);
                op?.SetDone();
                SceneManager.RaiseSceneLoaded(scene, mode);
                if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveSceneChanged(old, scene);
            }
            RuntimeInitialize.AfterFirstSceneLoad();
        }
    }
}
