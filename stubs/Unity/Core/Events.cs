// Stand-in for UnityEngine.Events: UnityEvent (0 or 1 argument) with persistent and runtime listeners, and the UnityAction
// delegates; and for the editor's UnityEditor.Events.UnityEventTools, which adds a persistent listener (as a prefab holds it).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();
        // The persistent calls, each with its stored arguments (null: the event's own); Instantiate's clones keep them.
        internal readonly List<(Delegate call, object[] arguments)> m_PersistentCalls = new List<(Delegate, object[])>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        internal void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }

        internal void RemoveDelegate(Delegate d)
        {
            if (d == null) return;
            for (int i = m_Listeners.Count - 1; i >= 0; i--)
                if (m_Listeners[i].Equals(d)) { m_Listeners.RemoveAt(i); return; }
        }

        /// <summary>Runs the persistent calls (with args unless they hold their own), then answers the runtime listeners to call, as Unity calls them.</summary>
        internal Delegate[] Calls(params object[] args)
        {
            Delegate[] listeners = m_Listeners.ToArray();
            foreach (var (call, arguments) in m_PersistentCalls.ToArray())
            {
                try { call.DynamicInvoke(arguments ?? args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return listeners;
        }

        /// <summary>Listener list for the stand-in's Instantiate (clones keep listeners, re-pointed to the clone's objects).</summary>
        internal List<Delegate> Listeners => m_Listeners;

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke()
        {
            foreach (UnityAction a in Calls()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Calls(arg0)) a(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>The editor's tools for a serialized event: a listener added here is persistent, as one set in the inspector.</summary>
    public static class UnityEventTools
    {
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) =>
            unityEvent.m_PersistentCalls.Add((call, new object[] { argument }));
    }
}
