// Stand-in for DOTween's DG.Tweening.TweenExtensions: controlling and querying a tween. As in
// DOTween, a null or killed tween is tolerated (it does nothing and reports not active).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.isPlaying = !t.isComplete;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.isPlaying = false;
            return t;
        }

        /// <summary>Puts the tween back at its start, without firing callbacks, and plays it.</summary>
        public static void Restart(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.Rewind();
            t.isPlaying = true;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween tween;

            public WaitForTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting
            {
                get { return tween != null && tween.active && !tween.isComplete; }
            }
        }
    }
}
