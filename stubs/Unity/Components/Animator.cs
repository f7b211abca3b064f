// Stands in for UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip and
// RuntimeAnimatorController: parameters, and a plain state model the builder of the object sets up
// (states with a length and a tag, transitions on parameters, "after t seconds go to state N"), plus
// animation events to the Animator's GameObject: "on trigger T, after t seconds, send message M [with argument]",
// and a clip's own events, "at t seconds into state S (on each loop), send message M". It ticks in
// Engine.UpdateHooks (after Update, before LateUpdate), scaled by speed, and only while enabled in an
// active object, as Unity's Animator does.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;

        public AnimationClip() { }

        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string m_Tag;

        public bool IsTag(string tag) => tag == m_Tag;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private sealed class State
        {
            public string Name;
            public string Tag;
            public AnimationClip Clip;
            public string Next;        // entered when the clip ends; null = the clip loops
        }

        private sealed class Transition
        {
            public string Parameter;
            public object Value;       // null for a trigger
            public string ToState;
            public string FromState;   // null = from any state
        }

        private sealed class TriggerEvent
        {
            public string Trigger;
            public float Delay;
            public string Message;
            public object Argument;
        }

        private sealed class StateEvent
        {
            public string State;
            public float Time;
            public string Message;
        }

        private sealed class PendingEvent
        {
            public float Remaining;
            public string Message;
            public object Argument;
        }

        private static readonly List<Animator> s_Animators = new List<Animator>();
        private static bool s_Hooked;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        private Dictionary<string, State> m_States = new Dictionary<string, State>();
        private List<Transition> m_Transitions = new List<Transition>();
        private List<TriggerEvent> m_TriggerEvents = new List<TriggerEvent>();
        private List<StateEvent> m_StateEvents = new List<StateEvent>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private HashSet<string> m_Triggers = new HashSet<string>();
        private List<PendingEvent> m_Pending = new List<PendingEvent>();
        private string m_DefaultState;
        private string m_Current;
        private float m_StateTime;

        // ---------------------------------------------------------------- builder API (stand-in only)

        /// <summary>Declares a state with its clip length and tag; when the clip ends it goes to next (null = loops).</summary>
        public void AddState(string name, float length = 1f, string tag = null, string next = null)
        {
            m_States[name] = new State { Name = name, Tag = tag, Next = next, Clip = new AnimationClip(name, length) };
            if (m_DefaultState == null) SetDefaultState(name);
        }

        /// <summary>The state the Animator starts in.</summary>
        public void SetDefaultState(string name)
        {
            m_DefaultState = name;
            if (m_Current == null || !m_States.ContainsKey(m_Current))
            {
                m_Current = name;
                m_StateTime = 0f;
            }
        }

        /// <summary>A trigger (value null), or a bool/int (or enum)/float parameter equal to value, leads from fromState (null = any state) to toState.</summary>
        public void AddTransition(string parameter, string toState, object value = null, string fromState = null)
        {
            m_Transitions.Add(new Transition { Parameter = parameter, ToState = toState, Value = value, FromState = fromState });
        }

        /// <summary>Animation event: when trigger is set, after delay seconds (of animation time) send message [with argument].</summary>
        public void AddTriggerEvent(string trigger, float delay, string message, object argument = null)
        {
            m_TriggerEvents.Add(new TriggerEvent { Trigger = trigger, Delay = delay, Message = message, Argument = argument });
        }

        /// <summary>Animation event on a state's clip: at time seconds (of animation time, above 0) into the state, and again on each loop, send message.</summary>
        public void AddStateEvent(string state, float time, string message)
        {
            m_StateEvents.Add(new StateEvent { State = state, Time = time, Message = message });
        }

        // ---------------------------------------------------------------- parameters

        public void SetTrigger(string name)
        {
            bool handledByEvents = false;
            foreach (var e in m_TriggerEvents)
            {
                if (e.Trigger != name) continue;
                m_Pending.Add(new PendingEvent { Remaining = e.Delay, Message = e.Message, Argument = e.Argument });
                handledByEvents = true;
            }
            if (handledByEvents && !HasTransition(name)) return;   // the events have played it
            m_Triggers.Add(name);
        }

        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var v) && v;
        public void SetInteger(string name, int value) => m_Ints[name] = value;
        public int GetInteger(string name) => m_Ints.TryGetValue(name, out var v) ? v : 0;
        public float GetFloat(string name) => 0f; // no float parameter is set here

        // ---------------------------------------------------------------- states

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = GetOrAddState(stateName);
            m_Current = state.Name;
            m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.Clip.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Tag = CurrentState().Tag };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = CurrentState().Clip } };
        }

        private State CurrentState()
        {
            if (m_Current == null) m_Current = m_DefaultState ?? "Default";
            return GetOrAddState(m_Current);
        }

        private State GetOrAddState(string name)
        {
            if (!m_States.TryGetValue(name, out var s))
            {
                float length = 1f;
                if (runtimeAnimatorController != null)
                {
                    foreach (var clip in runtimeAnimatorController.animationClips)
                    {
                        if (clip != null && clip.name == name) length = clip.length;
                    }
                }
                s = new State { Name = name, Clip = new AnimationClip(name, length) };
                m_States[name] = s;
            }
            return s;
        }

        private bool HasTransition(string parameter)
        {
            foreach (var t in m_Transitions)
            {
                if (t.Parameter == parameter) return true;
            }
            return false;
        }

        private void EnterState(string name)
        {
            m_Current = GetOrAddState(name).Name;
            m_StateTime = 0f;
        }

        private bool ConditionHolds(Transition t)
        {
            if (t.Value == null) return m_Triggers.Contains(t.Parameter);
            switch (t.Value)
            {
                case bool b: return GetBool(t.Parameter) == b;
                case int i: return GetInteger(t.Parameter) == i;
                case Enum en: return GetInteger(t.Parameter) == Convert.ToInt32(en);
                case float f: return Mathf.Approximately(GetFloat(t.Parameter), f);
                default: return false;
            }
        }

        // ---------------------------------------------------------------- ticking

        private void Tick(float dt)
        {
            float adt = dt * speed;

            // Transitions (a parameter transition does not re-enter the state it leads to).
            foreach (var t in m_Transitions)
            {
                if (t.FromState != null && t.FromState != CurrentState().Name) continue;
                if (!ConditionHolds(t)) continue;
                if (t.Value == null)
                {
                    m_Triggers.Remove(t.Parameter);
                    EnterState(t.ToState);
                    break;
                }
                if (CurrentState().Name != t.ToState)
                {
                    EnterState(t.ToState);
                    break;
                }
            }

            // Clip time; a finished clip with a next state moves on.
            var state = CurrentState();
            float before = m_StateTime;
            m_StateTime += adt;
            foreach (var e in m_StateEvents)
            {
                if (e.State != state.Name) continue;
                float length = state.Clip.length;
                bool loops = state.Next == null && length > 0f;
                for (float t = e.Time + (loops ? Mathf.Floor(before / length) * length : 0f); t <= m_StateTime; t += length)
                {
                    if (t > before) m_Pending.Add(new PendingEvent { Remaining = 0f, Message = e.Message });
                    if (!loops) break;
                }
            }
            for (int guard = 0; guard < 8 && state.Next != null && state.Clip.length > 0f && m_StateTime >= state.Clip.length; guard++)
            {
                float over = m_StateTime - state.Clip.length;
                EnterState(state.Next);
                state = CurrentState();
                m_StateTime = over;
            }

            // Animation events.
            if (m_Pending.Count == 0) return;
            var due = new List<PendingEvent>();
            foreach (var e in m_Pending)
            {
                e.Remaining -= adt;
                if (e.Remaining <= 0f) due.Add(e);
            }
            foreach (var e in due)
            {
                m_Pending.Remove(e);
                if (!IsAlive || !isActiveAndEnabled) break;
                try
                {
                    gameObject.SendMessage(e.Message, e.Argument, SendMessageOptions.DontRequireReceiver);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private static void TickAll(float dt)
        {
            foreach (var a in s_Animators.ToArray())
            {
                if (a == null || !a.isActiveAndEnabled) continue;
                a.Tick(dt);
            }
        }

        internal override void OnStandInAdded()
        {
            // A clone gets its own parameter and state tables (the builder's setup is copied).
            m_States = new Dictionary<string, State>(m_States);
            m_Transitions = new List<Transition>(m_Transitions);
            m_TriggerEvents = new List<TriggerEvent>(m_TriggerEvents);
            m_StateEvents = new List<StateEvent>(m_StateEvents);
            m_Bools = new Dictionary<string, bool>(m_Bools);
            m_Ints = new Dictionary<string, int>(m_Ints);
            m_Triggers = new HashSet<string>();
            m_Pending = new List<PendingEvent>();
            m_Current = m_DefaultState;
            m_StateTime = 0f;

            s_Animators.Add(this);
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.UpdateHooks += TickAll;
            }
        }

        internal override void OnStandInDestroyed()
        {
            for (int i = 0; i < s_Animators.Count; i++)
            {
                if (ReferenceEquals(s_Animators[i], this)) { s_Animators.RemoveAt(i); return; }
            }
        }
    }
}
