// Part of the Unity engine stand-in: calls a component's messages (Awake, OnEnable, Start, ...)
// by reflection on any access level, as the engine does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return cache.GetOrAdd((type, name, argCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(Flags).FirstOrDefault(mi => mi.Name == key.Item2 && mi.GetParameters().Length == key.Item3 && !mi.IsGenericMethod);
                    if (m != null)
                    {
                        return m;
                    }
                }
                return null;
            });
        }

        internal static bool Has(Component c, string message)
        {
            return Find(c.GetType(), message, 0) != null;
        }

        /// <summary>Calls the message with no argument, or with one argument when the method takes one.</summary>
        internal static object Call(Component c, string message, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), message, 0);
            object[] args = null;
            if (m == null)
            {
                m = Find(c.GetType(), message, 1);
                args = new[] { arg };
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(c, args);
                // Here a coroutine is also started when Awake or OnEnable returns IEnumerator;
                // Unity runs only Start that way and cannot run Awake or OnEnable as coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb && (message == "Start" || message == "Awake" || message == "OnEnable"))
                {
                    mb.StartCoroutine(routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Added(Component c)
        {
            if (Host.Deferring || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            Wake(c);
        }

        /// <summary>Awake once, then OnEnable when enabled.</summary>
        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                Call(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Host.Deferring)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (nowActive)
                {
                    Wake(c);
                }
                else
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                    if (c.awoken && c is Behaviour b && b.isEnabled)
                    {
                        Call(c, "OnDisable");
                    }
                }
            }
        }

        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = go;
            t.parentTransform = old.parentTransform;
            t.localPositionValue = old.localPositionValue;
            t.localRotationValue = old.localRotationValue;
            t.localScaleValue = old.localScaleValue;
            if (old.parentTransform != null)
            {
                int i = old.parentTransform.children.IndexOf(old);
                old.parentTransform.children[i] = t;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = t;
                t.children.Add(child);
            }
            old.children.Clear();
            go.components[0] = t;
            Host.Changed();
            old.destroyed = true;
            return t;
        }
    }
}
