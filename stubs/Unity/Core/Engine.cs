// The stand-in engine's frame loop (plays the part of Unity's player loop): objects registry, fixed-step frames, Post, Destroy at end of frame, scene loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>The fixed step of every frame (Time.deltaTime, fixedDeltaTime).</summary>
        public static float FrameTime = 1f / 30f;

        private static string s_DataFolder;

        /// <summary>PlayerPrefs file and Application.persistentDataPath live here.</summary>
        public static string DataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(s_DataFolder))
                    s_DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SiegeCastlesData");
                System.IO.Directory.CreateDirectory(s_DataFolder);
                return s_DataFolder;
            }
            set
            {
                s_DataFolder = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Invoked once per frame with the frame's fixed step, just before FixedUpdate (physics integrates here).</summary>
        public static event Action<float> FixedStepHooks;

        /// <summary>Invoked once per frame after MonoBehaviour.Update and before LateUpdate (animators, tweens).</summary>
        public static event Action<float> UpdateHooks;

        // ---- clock ----
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static int s_FrameCount;
        internal static float s_TimeScale = 1f;
        internal static bool s_InFixedStep;

        // ---- registries ----
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static bool s_NeedsCompaction;
        private static List<Action> s_Posted = new List<Action>();
        private static readonly object s_PostLock = new object();
        private static readonly List<(Object obj, double due)> s_PendingDestroy = new List<(Object, double)>();

        internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (!go.m_Destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            bool wantsGameObject = type.IsAssignableFrom(typeof(GameObject));
            foreach (var go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.IsPrefab) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (wantsGameObject) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- public API ----

        /// <summary>Destroys every object, clears the scenes' objects, puts time back to 0. The scene builders stay registered.</summary>
        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObjectNow(go);
            foreach (var go in s_GameObjects.ToArray())
                if (!go.m_Destroyed) DestroyGameObjectNow(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            lock (s_PostLock) s_Posted = new List<Action>();
            s_PendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Lifecycle.s_DeferDepth = 0;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            QuitRequested = false;
            Pointer.Reset();
            Scenes.Reset();
            PlayerPrefs.Unload();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // advance time
            s_FrameCount++;
            s_Time += FrameTime * s_TimeScale;
            s_UnscaledTime += FrameTime;

            // actions posted before this frame
            List<Action> posted;
            lock (s_PostLock)
            {
                posted = s_Posted;
                s_Posted = new List<Action>();
            }
            if (posted.Count > 0)
            {
                foreach (var a in posted)
                {
                    try { a(); }
                    catch (Exception e) { Lifecycle.LogException(e); }
                }
            }

            Pointer.NextFrame();
            RunStarts();

            // fixed step
            if (s_TimeScale > 0f)
            {
                s_InFixedStep = true;
                try
                {
                    float step = FrameTime * s_TimeScale;
                    if (FixedStepHooks != null)
                    {
                        foreach (Action<float> hook in FixedStepHooks.GetInvocationList())
                        {
                            try { hook(step); }
                            catch (Exception e) { Lifecycle.LogException(e); }
                        }
                    }
                    RunMessage(t => t.FixedUpdate);
                    Coroutines.RunPhase(Coroutines.WaitKind.Fixed);
                }
                finally { s_InFixedStep = false; }
            }

            // coroutines waiting on null, time, async operations
            Coroutines.RunPhase(Coroutines.WaitKind.None);

            RunStarts();
            RunMessage(t => t.Update);

            if (UpdateHooks != null)
            {
                float dt = Time.deltaTime;
                foreach (Action<float> hook in UpdateHooks.GetInvocationList())
                {
                    try { hook(dt); }
                    catch (Exception e) { Lifecycle.LogException(e); }
                }
            }

            Invokes.RunDue();
            RunMessage(t => t.LateUpdate);
            Coroutines.RunPhase(Coroutines.WaitKind.EndOfFrame);

            ProcessDestroys();
            Scenes.ProcessPendingLoad();
            // The app runs with the focus: Unity's player tells the first scene's scripts once they are awake.
            if (s_FrameCount == 1) Application.SetFocus(true);
            Compact();
        }

        /// <summary>Step() n times, stopping early on QuitRequested.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Steps until condition holds or maxFrames have run; returns condition().</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                if (QuitRequested) break;
                Step();
            }
            return condition();
        }

        /// <summary>SceneManager.LoadScene(name) builds the scene through this builder.</summary>
        public static void RegisterScene(string name, Action build) => Scenes.Register(name, build);

        /// <summary>Runs action at the start of the next frame (a callback arriving later, as from a network).</summary>
        public static void Post(Action action)
        {
            if (action == null) return;
            lock (s_PostLock) s_Posted.Add(action);
        }

        /// <summary>
        /// Runs build with Awake/OnEnable held back until it returns, as Unity loads a scene whole before waking it
        /// (so fields set after AddComponent are in place when Awake runs). Scene builders run this way.
        /// </summary>
        public static void BuildDeferred(Action build)
        {
            Lifecycle.s_DeferDepth++;
            try { build(); }
            catch (Exception e) { Lifecycle.LogException(e); }
            finally { Lifecycle.s_DeferDepth--; }
            if (Lifecycle.s_DeferDepth > 0) return;
            WakeAllPending();
        }

        /// <summary>A prefab template: never awakes nor updates, is not found by Find*, survives scene loads; Instantiate clones it.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.m_SceneHandle = Scenes.PrefabHandle;
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>The app losing or regaining focus: raises OnApplicationFocus(focus) and OnApplicationPause(!focus) on active behaviours.</summary>
        public static void SetApplicationFocus(bool focus) => Application.SetFocus(focus);

        // wakes every live object that is active but whose behaviours have not been woken yet
        private static void WakeAllPending()
        {
            foreach (var go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null || !go.activeInHierarchy) continue;
                Lifecycle.ActivateHierarchy(go);
            }
        }

        // ---- frame helpers ----
        private static void RunStarts()
        {
            if (s_Behaviours.Count == 0) return;
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.enabled || !mb.m_EnableCalled) continue;
                if (!mb.m_GameObject.activeInHierarchy) continue;
                Lifecycle.CallStart(mb);
            }
        }

        // Those enabled when the pass begins: one enabled during it joins from the next pass, as in Unity's behaviour lists.
        private static void RunMessage(Func<MessageTable, System.Reflection.MethodInfo> pick)
        {
            foreach (var mb in s_Behaviours.FindAll(mb => mb.m_Started && mb.m_EnableCalled))
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.enabled || !mb.m_EnableCalled) continue;
                var m = pick(Lifecycle.Messages(mb));
                if (m == null) continue;
                if (!mb.m_GameObject.activeInHierarchy) continue;
                Lifecycle.Call(mb, m);
            }
        }

        private static void Compact()
        {
            if (!s_NeedsCompaction) return;
            s_NeedsCompaction = false;
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add((obj, s_Time + Math.Max(0f, t)));
        }

        /// <summary>The objects due to be destroyed at the end of this frame.</summary>
        internal static IEnumerable<Object> DestroyedThisFrame()
        {
            foreach (var (obj, due) in s_PendingDestroy)
                if (!obj.m_Destroyed && due <= s_Time + 1e-6) yield return obj;
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                var due = new List<Object>();
                for (int i = s_PendingDestroy.Count - 1; i >= 0; i--)
                {
                    var (obj, time) = s_PendingDestroy[i];
                    if (obj.m_Destroyed) { s_PendingDestroy.RemoveAt(i); continue; }
                    if (time <= s_Time + 1e-6)
                    {
                        due.Insert(0, obj);
                        s_PendingDestroy.RemoveAt(i);
                    }
                }
                if (due.Count == 0) break;
                foreach (var obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObjectNow(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponentNow(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponentNow(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.CancelAll(mb);
                if (mb.m_EnableCalled) Lifecycle.CallOnDisable(mb);
                if (mb.m_Awoken) Lifecycle.Call(mb, Lifecycle.Messages(mb).OnDestroy);
                Coroutines.StopAll(mb);
            }
            if (c.m_Destroyed) return;
            try { c.OnStandInDestroyed(); }
            catch (Exception e) { Lifecycle.LogException(e); }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
            s_NeedsCompaction = true;
        }

        private static void DestroyGameObjectNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) Lifecycle.DeactivateHierarchy(go);
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        Coroutines.StopAll(mb);
                        Invokes.CancelAll(mb);
                        if (mb.m_Awoken) Lifecycle.Call(mb, Lifecycle.Messages(mb).OnDestroy);
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    try { c.OnStandInDestroyed(); }
                    catch (Exception e) { Lifecycle.LogException(e); }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
            var parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            s_NeedsCompaction = true;
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_Transform.m_Children.ToArray()) Collect(child.m_GameObject, into);
        }

        internal static void DestroySceneObjects()
        {
            foreach (var go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                if (go.m_SceneHandle == Scenes.DontDestroyOnLoadHandle || go.m_SceneHandle == Scenes.PrefabHandle) continue;
                DestroyGameObjectNow(go);
            }
            Compact();
        }
    }
}
