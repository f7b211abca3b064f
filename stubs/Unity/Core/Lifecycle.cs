// Stand-in for Unity's message dispatch: finds Awake/OnEnable/Start/Update/... by reflection (any visibility) and calls them, catching and logging exceptions as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed class MessageTable
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationFocus, OnApplicationPause, OnApplicationQuit;

        private static readonly ConcurrentDictionary<Type, MessageTable> s_Cache = new ConcurrentDictionary<Type, MessageTable>();

        public static MessageTable For(Type type) => s_Cache.GetOrAdd(type, t => new MessageTable(t));

        private MessageTable(Type t)
        {
            Awake = Lifecycle.FindMethod(t, "Awake", 0);
            OnEnable = Lifecycle.FindMethod(t, "OnEnable", 0);
            Start = Lifecycle.FindMethod(t, "Start", 0);
            Update = Lifecycle.FindMethod(t, "Update", 0);
            LateUpdate = Lifecycle.FindMethod(t, "LateUpdate", 0);
            FixedUpdate = Lifecycle.FindMethod(t, "FixedUpdate", 0);
            OnDisable = Lifecycle.FindMethod(t, "OnDisable", 0);
            OnDestroy = Lifecycle.FindMethod(t, "OnDestroy", 0);
            OnApplicationFocus = Lifecycle.FindMethod(t, "OnApplicationFocus", 1);
            OnApplicationPause = Lifecycle.FindMethod(t, "OnApplicationPause", 1);
            OnApplicationQuit = Lifecycle.FindMethod(t, "OnApplicationQuit", 0);
        }
    }

    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // While > 0 (a scene is being built), Awake/OnEnable wait until the build is over, as Unity loads a scene whole before waking it.
        internal static int s_DeferDepth;

        /// <summary>The most derived method of that name (any visibility) with paramCount parameters (-1: any), stopping at the engine's base classes.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    if (paramCount >= 0 && m.GetParameters().Length != paramCount) continue;
                    return m;
                }
            }
            return null;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Debug.LogException(e);
        }

        /// <summary>Calls a message; an IEnumerator result is started as a coroutine of the behaviour.</summary>
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && !mb.m_Destroyed && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
                    Coroutines.Start(mb, e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static MessageTable Messages(MonoBehaviour mb) => mb.m_Messages ??= MessageTable.For(mb.GetType());

        internal static void CallAdded(Component c)
        {
            try { c.OnStandInAdded(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (s_DeferDepth > 0 || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, Messages(mb).Awake);
            }
            if (!mb.m_Destroyed && mb.enabled && !mb.m_EnableCalled && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
                CallOnEnable(mb);
        }

        internal static void CallOnEnable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = true;
            Call(mb, Messages(mb).OnEnable);
        }

        internal static void CallOnDisable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = false;
            Call(mb, Messages(mb).OnDisable);
        }

        internal static void CallStart(MonoBehaviour mb)
        {
            mb.m_Started = true;
            Call(mb, Messages(mb).Start);
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            if (s_DeferDepth > 0) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed) AwakeAndEnable(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) ActivateHierarchy(child.m_GameObject);
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Coroutines.StopAll(mb);
                    if (mb.m_EnableCalled) CallOnDisable(mb);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                DeactivateHierarchy(child.m_GameObject);
        }

        internal static void CallScriptableObjectCreated(ScriptableObject so)
        {
            foreach (var name in new[] { "Awake", "OnEnable" })
            {
                var m = FindMethod(so.GetType(), name, 0);
                if (m == null) continue;
                try { m.Invoke(so, null); }
                catch (Exception e) { LogException(e); }
            }
        }

        /// <summary>Calls methodName (0 or 1 parameter, any visibility) on every MonoBehaviour of an active object. True when some behaviour had it.</summary>
        internal static bool SendMessageToObject(GameObject go, string methodName, object value)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var m = FindMessageMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    object arg = value;
                    if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                    args = new[] { arg };
                }
                Call(mb, m, args);
            }
            return received;
        }

        private static readonly ConcurrentDictionary<(Type, string, Type), MethodInfo> s_MessageCache = new ConcurrentDictionary<(Type, string, Type), MethodInfo>();

        private static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            var valueType = value?.GetType();
            return s_MessageCache.GetOrAdd((type, name, valueType), key =>
            {
                MethodInfo zero = null;
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Flags))
                    {
                        if (m.Name != key.Item2 || m.IsGenericMethodDefinition) continue;
                        var ps = m.GetParameters();
                        if (ps.Length == 1 && (key.Item3 == null || ps[0].ParameterType.IsAssignableFrom(key.Item3)))
                            return m;
                        if (ps.Length == 0 && zero == null) zero = m;
                    }
                }
                return zero;
            });
        }

        internal static void BroadcastApplicationMessage(string message, object arg)
        {
            foreach (var go in Engine.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.enabled) continue;
                    var table = Messages(mb);
                    var m = message == "OnApplicationFocus" ? table.OnApplicationFocus
                        : message == "OnApplicationPause" ? table.OnApplicationPause
                        : table.OnApplicationQuit;
                    if (m != null) Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
                }
            }
        }
    }
}
