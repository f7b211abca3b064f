// Stand-in for DOTween's shortcut and settings extension methods (DG.Tweening): the DO* shortcuts the game calls
// on Transform and Material, and the chained settings (SetEase, SetLoops, SetRelative, OnComplete).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.position, v => target.position = v, endValue, duration,
                Vector3.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration,
                Vector3.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.localPosition.y, y =>
            {
                Vector3 position = target.localPosition;
                position.y = y;
                target.localPosition = position;
            }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<float> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return new TweenerCore<float>(target, () => target.GetFloat(property), v => target.SetFloat(property, v),
                endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.EaseType = ease;
            tween.EaseCurve = null;
            return tween;
        }

        public static T SetEase<T>(this T tween, AnimationCurve animCurve) where T : Tween
        {
            tween.EaseCurve = animCurve;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            if (!tween.Started)
            {
                tween.Loops = loops == 0 ? 1 : loops;
                tween.LoopType = loopType;
            }

            return tween;
        }

        public static T SetRelative<T>(this T tween) where T : Tween
        {
            if (!tween.Started)
            {
                tween.IsRelative = true;
            }

            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.OnCompleteCallback = action;
            return tween;
        }
    }
}
