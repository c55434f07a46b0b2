// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens and sequences and runs them. On the
// first tween a "[DOTween]" GameObject kept across scenes is made, whose component advances every
// playing root tween each frame by Time.deltaTime (or Time.unscaledDeltaTime after
// SetUpdate(true)). Tweens play as soon as they are made and are killed when they complete,
// unless SetAutoKill(false). As in DOTween's safe mode, a tween whose target was destroyed or
// whose update throws is killed, and an error in a callback is logged, not passed on. The
// tweens live as long as the runner: if it is destroyed (a new run of the host), they are gone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return Add(new ValueTweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        /// <summary>
        /// Writes the end text over the start text one character at a time.
        /// </summary>
        public static Tweener To(Func<string> getter, Action<string> setter, string endValue, float duration)
        {
            return Add(new ValueTweener<string>(getter, setter, endValue, duration, (a, b, t) =>
            {
                a = a ?? "";
                int shown = (int)Math.Round(b.Length * t);
                shown = Math.Clamp(shown, 0, b.Length);
                return b.Substring(0, shown) + (a.Length > shown ? a.Substring(shown) : "");
            }));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
                tween.isPlaying = false;
            }
            tweens.Clear();
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || !tween.isPlaying) continue;
                if (!ReferenceEquals(tween.target, null) && tween.target == null)
                {
                    tween.DoKill(false);
                    continue;
                }
                try
                {
                    tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed because its update failed: " + e);
                    tween.DoKill(false);
                }
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }

        private void OnDestroy()
        {
            DOTween.Clear();
        }
    }
}
