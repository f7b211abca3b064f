// Stand-in for Unity's start-up calls of [RuntimeInitializeOnLoadMethod] static methods (before and after the first scene load).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class RuntimeInitialize
    {
        private static bool s_BeforeDone;
        private static bool s_AfterDone;

        internal static void BeforeFirstSceneLoad()
        {
            if (s_BeforeDone) return;
            s_BeforeDone = true;
            Run(t => t != RuntimeInitializeLoadType.AfterSceneLoad);
        }

        internal static void AfterFirstSceneLoad()
        {
            if (s_AfterDone) return;
            s_AfterDone = true;
            Run(t => t == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void Run(Func<RuntimeInitializeLoadType, bool> which)
        {
            var order = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            foreach (var asm in GameAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (var type in types)
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a != null && m.GetParameters().Length == 0 && which(a.loadType)) methods.Add((m, a.loadType));
                    }
            }
            foreach (var lt in order)
                foreach (var (m, t) in methods)
                {
                    if (t != lt) continue;
                    try { m.Invoke(null, null); }
                    catch (Exception e) { Lifecycle.LogException(e); }
                }
        }

        // loaded assemblies that reference UnityEngine, and the ones they reference that do too
        private static IEnumerable<Assembly> GameAssemblies()
        {
            string engineName = typeof(Object).Assembly.GetName().Name;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var asm = queue.Dequeue();
                if (asm.IsDynamic || !seen.Add(asm.FullName)) continue;
                bool refsEngine = false;
                foreach (var r in asm.GetReferencedAssemblies())
                {
                    if (r.Name == engineName) refsEngine = true;
                    if (r.Name.StartsWith("System", StringComparison.Ordinal) || r.Name.StartsWith("Microsoft", StringComparison.Ordinal) || r.Name == "netstandard" || r.Name == "mscorlib") continue;
                    if (seen.Contains(r.FullName)) continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch { }
                }
                if (refsEngine) yield return asm;
            }
        }
    }
}
