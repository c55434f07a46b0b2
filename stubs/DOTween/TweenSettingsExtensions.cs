// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: the chained settings, callbacks
// and sequence building. Each returns the tween it was called on; a null or killed tween is
// left as it is.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Valid(Tween t)
        {
            return t != null && t.active;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            return t.SetAutoKill(true);
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            // DOTween ignores this once the tween has started; here it is set at any time until
            // the kill.
            if (Valid(t)) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>Loops: -1 is infinite, 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, t == null ? LoopType.Restart : t.loopType);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!Valid(t)) return t;
            // DOTween leaves the loops unchanged once the tween has started; this stub changes
            // them anyway.
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (!Valid(t)) return t;
            t.easeType = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (Valid(t)) t.easeCurve = animCurve;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, so it plays while timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (Valid(t)) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t)) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t)) t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t)) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t)) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t)) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            // DOTween refuses, logging an error, to add to a started sequence or to add a tween
            // already in one; Append, Join and Prepend here add anyway.
            if (Valid(s) && Valid(t)) s.Append(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Valid(s) && Valid(t)) s.Join(t);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (Valid(s) && Valid(t)) s.Prepend(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Valid(s)) s.AppendInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (Valid(s)) s.PrependInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Valid(s)) s.AppendCallback(callback);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            if (Valid(s)) s.PrependCallback(callback);
            return s;
        }
    }
}
