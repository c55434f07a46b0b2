// Stand-in for Unity's UnityEngine.Events.UnityEventBase, UnityEvent and UnityEvent<T0>: runtime
// listeners added and removed in code, called in the order they were added. There are no
// persistent (inspector) calls; the scene builders wire what the scene would with AddListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> calls = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            calls.Add(call);
        }

        internal void RemoveCall(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        // A snapshot, so listeners added or removed while the event runs take effect next time.
        // A listener whose target is a destroyed Unity object is skipped, as the engine does.
        internal List<Delegate> Calls()
        {
            List<Delegate> live = new List<Delegate>();
            foreach (Delegate call in calls)
            {
                if (call.Target is Object target && target == null)
                {
                    continue;
                }
                live.Add(call);
            }
            return live;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
