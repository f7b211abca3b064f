// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitWhile, ...) and for MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Coroutines.WaitKind m_Kind;
        internal double m_WaitUntil;
        internal int m_YieldFrame;
        internal Coroutine m_WaitingOn;
        internal AsyncOperation m_WaitingOp;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;
        internal bool m_Running;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntilTime = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public virtual bool isDone => m_IsDone;

        /// <summary>Marks the operation done and raises completed (engine side).</summary>
        internal void SetDone()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            var c = m_Completed;
            m_Completed = null;
            try { c?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        internal enum WaitKind { None, NextFrame, Time, Fixed, EndOfFrame, Coroutine, Async }

        private static readonly List<Coroutine> s_Active = new List<Coroutine>();

        internal static void Clear()
        {
            foreach (var c in s_Active) c.m_Done = true;
            s_Active.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Active.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            Finish(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_Coroutines.Count == 0) return;
            foreach (var c in mb.m_Coroutines.ToArray()) Stop(c);
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Kind = WaitKind.None;
            c.m_Stack.Clear();
            c.m_Owner.m_Coroutines.Remove(c);
            s_Active.Remove(c);
            if (c.m_WaitingOn?.m_Waiters != null) c.m_WaitingOn.m_Waiters.Remove(c);
            var waiters = c.m_Waiters;
            c.m_Waiters = null;
            if (waiters == null) return;
            foreach (var w in waiters)
            {
                if (w.m_Done || w.m_WaitingOn != c) continue;
                w.m_WaitingOn = null;
                w.m_Kind = WaitKind.None;
                if (OwnerAlive(w)) Advance(w);
                else Stop(w);
            }
        }

        private static bool OwnerAlive(Coroutine c) =>
            !c.m_Owner.m_Destroyed && c.m_Owner.m_GameObject != null && c.m_Owner.m_GameObject.activeInHierarchy;

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine c)
        {
            if (c.m_Running) return;
            c.m_Running = true;
            try
            {
                while (!c.m_Done)
                {
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    var top = c.m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Lifecycle.LogException(e);
                        Finish(c);
                        return;
                    }
                    if (c.m_Done) return;
                    if (!moved)
                    {
                        c.m_Stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    c.m_YieldFrame = Time.frameCount;
                    switch (y)
                    {
                        case null:
                            c.m_Kind = WaitKind.NextFrame;
                            return;
                        case WaitForSeconds ws:
                            c.m_Kind = WaitKind.Time;
                            c.m_WaitUntil = Engine.s_Time + ws.m_Seconds;
                            return;
                        case WaitForFixedUpdate _:
                            c.m_Kind = WaitKind.Fixed;
                            return;
                        case WaitForEndOfFrame _:
                            c.m_Kind = WaitKind.EndOfFrame;
                            return;
                        case Coroutine other:
                            if (other.m_Done) continue;
                            c.m_Kind = WaitKind.Coroutine;
                            c.m_WaitingOn = other;
                            (other.m_Waiters ??= new List<Coroutine>()).Add(c);
                            return;
                        case AsyncOperation op:
                            if (op.isDone) continue;
                            c.m_Kind = WaitKind.Async;
                            c.m_WaitingOp = op;
                            return;
                        case IEnumerator nested:
                            c.m_Stack.Push(nested);
                            continue;
                        default:
                            c.m_Kind = WaitKind.NextFrame;
                            return;
                    }
                }
            }
            finally
            {
                c.m_Running = false;
            }
        }

        /// <summary>Resumes the coroutines whose wait is over. phase: Fixed, EndOfFrame, or None for the main coroutine pass (null, time, async).</summary>
        internal static void RunPhase(WaitKind phase)
        {
            if (s_Active.Count == 0) return;
            int frame = Time.frameCount;
            foreach (var c in s_Active.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                if (!OwnerAlive(c)) { Stop(c); continue; }
                bool ready;
                switch (c.m_Kind)
                {
                    case WaitKind.NextFrame: ready = phase == WaitKind.None && c.m_YieldFrame < frame; break;
                    case WaitKind.Time: ready = phase == WaitKind.None && c.m_YieldFrame < frame && Engine.s_Time >= c.m_WaitUntil - 1e-6; break;
                    case WaitKind.Async: ready = phase == WaitKind.None && c.m_WaitingOp.isDone; break;
                    case WaitKind.Fixed: ready = phase == WaitKind.Fixed; break;
                    case WaitKind.EndOfFrame: ready = phase == WaitKind.EndOfFrame; break;
                    default: ready = false; break;
                }
                if (!ready) continue;
                c.m_Kind = WaitKind.None;
                c.m_WaitingOp = null;
                Advance(c);
            }
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public long Order;
            public bool Cancelled;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();
        private static long s_Order;

        internal static void Clear() => s_Entries.Clear();

        internal static void Schedule(MonoBehaviour target, string method, float time)
        {
            s_Entries.Add(new Entry { Target = target, Method = method, Due = Engine.s_Time + time, Order = s_Order++ });
        }

        internal static void CancelAll(MonoBehaviour target)
        {
            foreach (var e in s_Entries)
                if (ReferenceEquals(e.Target, target)) e.Cancelled = true;
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        internal static void RunDue()
        {
            if (s_Entries.Count == 0) return;
            var due = new List<Entry>();
            foreach (var e in s_Entries)
                if (!e.Cancelled && e.Due <= Engine.s_Time + 1e-6) due.Add(e);
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Order.CompareTo(b.Order));
            foreach (var e in due)
            {
                if (e.Cancelled) continue;
                if (e.Target.m_Destroyed) { e.Cancelled = true; continue; }
                e.Cancelled = true;
                var m = Lifecycle.FindMethod(e.Target.GetType(), e.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    e.Cancelled = true;
                    continue;
                }
                Lifecycle.Call(e.Target, m);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }
    }
}
