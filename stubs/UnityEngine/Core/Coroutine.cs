// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield when
// started, then resumes each frame once what it waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeAt;
        internal bool Finished { get; private set; }
        internal IEnumerator Root { get; }
        internal bool AtEndOfFrame
        {
            get { return waitingFor is WaitForEndOfFrame; }
        }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            Finished = true;
            owner.coroutines.Remove(this);
        }

        private bool Waiting(bool endOfFrame)
        {
            switch (waitingFor)
            {
                case null:
                    return false;
                case WaitForSeconds w:
                    return Time.time < resumeAt;
                case WaitForSecondsRealtime w:
                    return Time.realtimeSinceStartup < resumeAt;
                case WaitForEndOfFrame w:
                    return !endOfFrame;
                case Coroutine c:
                    return !c.Finished;
                case AsyncOperation op:
                    return !op.isDone;
                // WaitForFixedUpdate falls through to this case. It therefore waits only until the
                // next Step call in the frame loop, not until after a physics step as in Unity.
                default:
                    return false;
            }
        }

        /// <summary>Resumes the coroutine if what it waits for is done.</summary>
        internal void Step(bool endOfFrame = false)
        {
            if (Finished || Waiting(endOfFrame))
            {
                return;
            }
            waitingFor = null;
            while (stack.Count > 0 && !Finished)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Finished)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds ws)
                {
                    resumeAt = Time.time + ws.seconds;
                }
                else if (current is WaitForSecondsRealtime wr)
                {
                    resumeAt = Time.realtimeSinceStartup + wr.waitTime;
                }
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                {
                    until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < until)
                {
                    return true;
                }
                until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone
        {
            get { return done; }
        }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            progress = 1f;
            completedHandlers?.Invoke(this);
        }

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
