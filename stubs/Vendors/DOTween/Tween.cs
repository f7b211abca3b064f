// Stand-in for DOTween (DG.Tweening): tweens and sequences that run on the frame clock (Engine.UpdateHooks,
// Time.deltaTime), interpolate with the chosen ease (or AnimationCurve), honour loops (Restart/Yoyo, -1 = infinite),
// autoplay like DOTween, and call OnComplete when done. A tween whose target object is destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum Ease
    {
        Unset, InSine = 2, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public abstract class Tween
    {
        internal float Duration;          // one loop, without delay
        internal int Loops = 1;           // -1 = infinite
        internal LoopType LoopType = LoopType.Restart;
        internal Ease EaseType = Ease.OutQuad; // DOTween's default ease
        internal AnimationCurve EaseCurve;
        internal bool IsRelative;
        internal object Target;
        internal TweenCallback OnCompleteCallback;
        internal bool InSequence;

        internal bool Playing = true;     // DOTween plays new tweens automatically
        internal bool Started;
        internal float Position;          // time played, over all loops
        bool _completed;

        public bool active { get; private set; } = true;

        internal float FullDuration => Loops < 0 ? float.PositiveInfinity : Duration * Loops;

        protected Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Takes the start values (the first time the tween plays).</summary>
        internal abstract void Startup();

        /// <summary>Sets the target as it is at this fraction (0..1, eased) of one loop.</summary>
        internal abstract void Apply(float loopTime);

        internal void Advance(float deltaTime)
        {
            if (!active || !Playing || _completed)
            {
                return;
            }

            if (IsTargetGone)
            {
                Kill();
                return;
            }

            Goto(Position + deltaTime);
            if (Position >= FullDuration)
            {
                _completed = true;
                Playing = false;
                OnCompleteCallback?.Invoke();
                Kill();
            }
        }

        /// <summary>Moves the tween to this time (over all loops) and applies it.</summary>
        internal void Goto(float position)
        {
            if (!Started)
            {
                Started = true;
                Startup();
            }

            Position = Math.Min(position, FullDuration);
            if (Loops < 0 && Duration > 0f)
            {
                Position %= 2f * Duration; // an endless tween keeps only its place in a yoyo pair of loops
            }

            if (Duration <= 0f)
            {
                Apply(0f);
                return;
            }

            int loop = (int)(Position / Duration);
            float loopTime = Position - loop * Duration;
            if (Loops >= 0 && loop >= Loops)
            {
                loop = Loops - 1; // the end of the last loop
                loopTime = Duration;
            }

            bool backwards = LoopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(backwards ? Duration - loopTime : loopTime);
        }

        /// <summary>True when the object the tween animates has been destroyed.</summary>
        internal virtual bool IsTargetGone => Target is UnityEngine.Object unityTarget && unityTarget == null;

        internal float Evaluate(float loopTime)
        {
            float t = Duration <= 0f ? 1f : Mathf.Clamp01(loopTime / Duration);
            return EaseCurve != null ? EaseCurve.Evaluate(t) : Easing.Evaluate(EaseType, t);
        }

        public void Play()
        {
            if (active)
            {
                Playing = true;
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }

            if (complete && !_completed && Loops >= 0)
            {
                _completed = true;
                Goto(FullDuration);
                OnCompleteCallback?.Invoke();
            }

            active = false;
            Playing = false;
            TweenManager.Remove(this);
        }

        /// <summary>Goes back to the start and pauses.</summary>
        public void Rewind(bool includeDelay = true)
        {
            if (!active)
            {
                return;
            }

            if (Started)
            {
                Goto(0f);
            }

            Position = 0f;
            _completed = false;
            Playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of one value from the target's current value to an end value.</summary>
    public class TweenerCore<T> : Tweener
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly T _endValue;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        T _from;
        T _to;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Target = target;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            Duration = duration;
            _lerp = lerp;
            _add = add;
        }

        internal override void Startup()
        {
            _from = _getter();
            _to = IsRelative ? _add(_from, _endValue) : _endValue;
        }

        internal override void Apply(float loopTime)
        {
            _setter(_lerp(_from, _to, Evaluate(loopTime)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float Start, Tween Tween)> _items = new List<(float, Tween)>();
        float _lastStart;

        internal Sequence()
        {
        }

        /// <summary>Adds the tween at the start time of the last tween added.</summary>
        public Sequence Join(Tween tween)
        {
            if (tween == null || !tween.active || tween.InSequence)
            {
                return this;
            }

            tween.InSequence = true;
            TweenManager.Remove(tween);
            if (tween.Loops < 0)
            {
                tween.Loops = 1; // DOTween does not allow infinite loops inside a sequence
            }

            _items.Add((_lastStart, tween));
            Duration = Math.Max(Duration, _lastStart + tween.FullDuration);
            return this;
        }

        internal override bool IsTargetGone => _items.Count > 0 && _items.TrueForAll(item => item.Tween.IsTargetGone);

        internal override void Startup()
        {
            foreach ((float _, Tween tween) in _items)
            {
                tween.Started = true;
                tween.Startup();
            }
        }

        internal override void Apply(float loopTime)
        {
            foreach ((float start, Tween tween) in _items)
            {
                if (tween.IsTargetGone)
                {
                    continue;
                }

                tween.Goto(Mathf.Clamp(loopTime - start, 0f, tween.FullDuration));
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    /// <summary>Runs the playing tweens once a frame.</summary>
    static class TweenManager
    {
        static readonly List<Tween> Active = new List<Tween>();

        static TweenManager()
        {
            Engine.UpdateHooks += Update;
        }

        internal static void Add(Tween tween)
        {
            Active.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            Active.Remove(tween);
        }

        static void Update(float frameTime)
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in Active.ToArray())
            {
                if (tween.active)
                {
                    tween.Advance(deltaTime);
                }
            }
        }
    }
}
