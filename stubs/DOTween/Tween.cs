// Stand-in for DOTween's DG.Tweening.Tween, Tweener and Sequence: a tween moves a value from
// where it is when it starts to its end value over its duration, eased, looped as set; a
// sequence lays tweens, intervals and callbacks on one timeline and plays them as one tween.
// Root tweens are advanced each frame by the "[DOTween]" runner (see DOTween.cs); nested ones
// by their sequence.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal UnityEngine.Object target;
        internal Sequence sequenceParent;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal float elapsed;
        internal int completedLoops;

        /// <summary>Duration of all loops; infinite loops never end.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Called by the runner for a playing root tween.</summary>
        internal void Advance(float deltaTime)
        {
            Goto(elapsed + deltaTime);
            if (isComplete)
            {
                isPlaying = false;
                if (autoKill) DoKill(false);
            }
        }

        /// <summary>
        /// Puts the tween at the given time (after its start, across loops): starts it the first
        /// time, applies the value of that time and fires the callbacks that it reaches.
        /// </summary>
        internal void Goto(float time)
        {
            elapsed = time;
            if (!started)
            {
                started = true;
                Startup();
                DOTween.Invoke(onStart);
            }
            bool done = loops >= 0 && time >= FullDuration;
            int loop;
            float position;
            if (done)
            {
                loop = loops - 1;
                position = duration;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                position = 0f;
            }
            else
            {
                loop = (int)(time / duration);
                position = time - loop * duration;
            }
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Evaluate(loop, backwards ? duration - position : position);

            int loopsDone = done ? loops : loop;
            if (loopsDone < completedLoops) completedLoops = loopsDone;
            while (completedLoops < loopsDone)
            {
                completedLoops++;
                DOTween.Invoke(onStepComplete);
            }
            DOTween.Invoke(onUpdate);
            if (!done)
            {
                isComplete = false;
            }
            else if (!isComplete)
            {
                isComplete = true;
                DOTween.Invoke(onComplete);
            }
        }

        /// <summary>The eased progress (0 to 1) at a position within one loop.</summary>
        internal float EasedProgress(float position)
        {
            if (duration <= 0f) return 1f;
            return EaseFunctions.Evaluate(easeType, easeCurve, position / duration);
        }

        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null) return;
            if (complete && loops >= 0) Goto(FullDuration);
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
            DOTween.Invoke(onKill);
        }

        /// <summary>Back to the start: the start values are applied again and no callback fires.</summary>
        internal virtual void Rewind()
        {
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            if (started) Evaluate(0, 0f);
        }

        /// <summary>Reads the start value (tweeners) when the tween first starts.</summary>
        internal abstract void Startup();

        /// <summary>Applies the state at a position within the given loop.</summary>
        internal abstract void Evaluate(int loop, float position);
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            easeType = Ease.OutQuad;
        }
    }

    /// <summary>A tweener of one value read by a getter and written by a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> interpolate;
        private T startValue;

        public ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interpolate = interpolate;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Evaluate(int loop, float position)
        {
            setter(interpolate(startValue, endValue, EasedProgress(position)));
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public float lastLocal = -1f;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private float playhead;
        private int playheadLoop;
        private bool atLoopStart = true;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void Insert(float time, Tween tween, bool atFront)
        {
            DOTween.Remove(tween);
            tween.sequenceParent = this;
            tween.isPlaying = false;
            if (tween.loops < 0) tween.loops = 1;
            var item = new Item { start = time, tween = tween };
            if (atFront) items.Insert(0, item);
            else items.Add(item);
            lastInsertTime = time;
            duration = Math.Max(duration, time + tween.FullDuration);
        }

        internal void Append(Tween tween)
        {
            Insert(duration, tween, false);
        }

        internal void Join(Tween tween)
        {
            Insert(lastInsertTime, tween, false);
        }

        internal void Prepend(Tween tween)
        {
            Shift(tween.FullDuration);
            Insert(0f, tween, true);
        }

        internal void AppendInterval(float interval)
        {
            duration += interval;
        }

        internal void PrependInterval(float interval)
        {
            Shift(interval);
        }

        internal void AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { start = duration, callback = callback });
        }

        internal void PrependCallback(TweenCallback callback)
        {
            items.Insert(0, new Item { start = 0f, callback = callback });
        }

        private void Shift(float time)
        {
            foreach (Item item in items)
                item.start += time;
            lastInsertTime += time;
            duration += time;
        }

        internal override void Startup()
        {
        }

        internal override void Rewind()
        {
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            Move(0f, false);
            playheadLoop = 0;
            atLoopStart = true;
        }

        internal override void Evaluate(int loop, float position)
        {
            float time = duration > 0f ? EasedProgress(position) * duration : 0f;
            if (loop > playheadLoop)
            {
                // Finish the loop that was playing, then start the next one from its own start.
                bool wasBackwards = loopType == LoopType.Yoyo && playheadLoop % 2 == 1;
                Move(wasBackwards ? 0f : duration, true);
                if (loopType == LoopType.Restart)
                {
                    Move(0f, false);
                    atLoopStart = true;
                }
            }
            playheadLoop = loop;
            Move(time, true);
        }

        /// <summary>
        /// Moves the playhead, updating the tweens it passes over and firing the callbacks it
        /// crosses (in time order going forward, in reverse going backward).
        /// </summary>
        private void Move(float to, bool fireCallbacks)
        {
            float from = playhead;
            bool includeFrom = atLoopStart;
            atLoopStart = false;
            playhead = to;
            bool forward = to >= from;
            List<Item> ordered = items.OrderBy(i => i.start).ToList();
            if (!forward) ordered.Reverse();
            foreach (Item item in ordered)
            {
                if (item.callback != null)
                {
                    bool crossed = forward
                        ? (item.start > from || (includeFrom && item.start == from)) && item.start <= to
                        : (item.start < from || (includeFrom && item.start == from)) && item.start >= to;
                    if (crossed && fireCallbacks) DOTween.Invoke(item.callback);
                    continue;
                }
                if (!item.tween.started && to < item.start) continue;
                float local = Mathf.Clamp(to - item.start, 0f, item.tween.FullDuration);
                if (item.tween.started && local == item.lastLocal) continue;
                item.lastLocal = local;
                item.tween.Goto(local);
            }
        }
    }
}
