using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

/// <summary>
/// Extensions shared by the game: delayed calls run as coroutines of the calling component (so
/// StopAllCoroutines on it cancels them), list helpers and layout refresh.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Game time (scaled by Time.timeScale) when scaled is true, real time otherwise.
    /// </summary>
    private static object Wait(float seconds, bool scaled)
    {
        return scaled ? new WaitForSeconds(seconds) : new WaitForSecondsRealtime(seconds);
    }

    /// <summary>
    /// Runs action once after delay seconds; properties true counts game time (stops while
    /// paused), false counts real time.
    /// </summary>
    public static void InstructionWithDelay(this MonoBehaviour mono, float delay, Action action, bool properties = true)
    {
        mono.StartCoroutine(Delayed(delay, action, properties));
    }

    private static IEnumerator Delayed(float delay, Action action, bool scaled)
    {
        yield return Wait(delay, scaled);
        action();
    }

    /// <summary>
    /// Runs action every delay seconds, for as long as the component runs its coroutines.
    /// </summary>
    public static void InstructionWithDelayRepeating(this MonoBehaviour mono, float delay, Action action, bool properties = true)
    {
        mono.StartCoroutine(Repeating(() => delay, action, properties));
    }

    /// <summary>
    /// Same, with the delay computed again before each wait.
    /// </summary>
    public static void InstructionWithDelayRepeating(this MonoBehaviour mono, Func<float> delay, Action action)
    {
        mono.StartCoroutine(Repeating(delay, action, true));
    }

    private static IEnumerator Repeating(Func<float> delay, Action action, bool scaled)
    {
        while (true)
        {
            yield return Wait(delay(), scaled);
            action();
        }
    }

    /// <summary>
    /// Runs action times times, delay seconds apart, the first after one delay.
    /// </summary>
    public static void InstructionWithDelayXtimes(this MonoBehaviour mono, float delay, int times, Action action)
    {
        mono.StartCoroutine(Xtimes(delay, times, action));
    }

    private static IEnumerator Xtimes(float delay, int times, Action action)
    {
        for (int i = 0; i < times; i++)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }

    /// <summary>
    /// Runs action after delay seconds of real time, so UI delays such as tooltips also run while
    /// the game is paused.
    /// </summary>
    public static Coroutine InvokeActionWithDelay(this MonoBehaviour mono, Action action, float delay)
    {
        return mono.StartCoroutine(Delayed(delay, action, false));
    }

    /// <summary>
    /// Starts every routine on the component, waits until all have ended, then runs onComplete.
    /// </summary>
    public static IEnumerator WaitAllCoroutine(this MonoBehaviour mono, List<IEnumerator> routines, Action onComplete)
    {
        List<Coroutine> running = routines.Select(r => mono.StartCoroutine(r)).ToList();
        foreach (Coroutine coroutine in running)
        {
            yield return coroutine;
        }
        onComplete();
    }

    /// <summary>
    /// Lets a pair from the balancing table be taken apart, e.g. (int min, int max) = pair.
    /// </summary>
    public static void Deconstruct<T1, T2>(this Tuple<T1, T2> pair, out T1 item1, out T2 item2)
    {
        item1 = pair.Item1;
        item2 = pair.Item2;
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// Enum values as their names, the form the save file keeps.
    /// </summary>
    public static List<string> ListEnumToListString<T>(this List<T> values) where T : Enum
    {
        return values.Select(v => v.ToString()).ToList();
    }

    public static List<T> ListStringToListEnum<T>(this List<string> names) where T : Enum
    {
        return names.Select(n => (T)Enum.Parse(typeof(T), n)).ToList();
    }

    /// <summary>
    /// Rebuilds the layout of every RectTransform below root, deepest first, then root itself, so
    /// nested layout groups and content size fitters settle in one call.
    /// </summary>
    public static void RefreshLayoutGroupsImmediateAndRecursive(this RectTransform root)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i) is RectTransform child)
                child.RefreshLayoutGroupsImmediateAndRecursive();
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(root);
    }

    /// <summary>
    /// The localized text of the string, as UtilityClass.Translate gives it.
    /// </summary>
    public static string Translate(this LocalizedString text)
    {
        return UtilityClass.Translate(text);
    }

    public static string Translate(this LocalizedString text, object formatter)
    {
        return UtilityClass.Translate(text, formatter);
    }

    public static float[] TransformToFloatArray(this Transform transform)
    {
        return UtilityClass.TransformToFloatArray(transform);
    }
}
