using System;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

/// <summary>
/// Small shared helpers: colours, damping, time text, localization and UI fades.
/// </summary>
public static class UtilityClass
{
    public delegate void VoidEvent();
    public delegate void BoolEvent(bool value);

    /// <summary>
    /// True while the pointer is over a UI element.
    /// </summary>
    public static bool IsMouseOverUi => EventSystem.current.IsPointerOverGameObject();

    /// <summary>
    /// A colour from 0-255 channels, e.g. HexColor(255, 238, 0) for the yellow.
    /// </summary>
    public static Color HexColor(float r, float g, float b, float a = 255f)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// A colour from "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        float Channel(int index) => int.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber);
        return HexColor(Channel(0), Channel(1), Channel(2), hex.Length >= 8 ? Channel(3) : 255f);
    }

    /// <summary>
    /// The angle brought into [0, 360).
    /// </summary>
    public static float Clamp0360(float angle)
    {
        float result = angle % 360f;
        return result < 0 ? result + 360f : result;
    }

    /// <summary>
    /// Frame-rate independent smoothing of a towards b at rate lambda per second.
    /// </summary>
    public static float Damp(float a, float b, float lambda, float dt)
    {
        return Mathf.Lerp(a, b, 1 - Mathf.Exp(-lambda * dt));
    }

    public static Vector3 DampVec3(Vector3 a, Vector3 b, float lambda, float dt)
    {
        return Vector3.Lerp(a, b, 1 - Mathf.Exp(-lambda * dt));
    }

    /// <summary>
    /// Damps x and z at one rate and y at another.
    /// </summary>
    public static Vector3 DampVec3inhoY(Vector3 a, Vector3 b, float lambdaXZ, float lambdaY, float dt)
    {
        return new Vector3(Damp(a.x, b.x, lambdaXZ, dt), Damp(a.y, b.y, lambdaY, dt), Damp(a.z, b.z, lambdaXZ, dt));
    }

    /// <summary>
    /// Distance between two points on the ground plane, ignoring height.
    /// </summary>
    public static float XZdistance(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));
    }

    /// <summary>
    /// A length in seconds as "m:ss", or "h:mm:ss" from one hour.
    /// </summary>
    public static string DisplayTime(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        return time.TotalHours >= 1
            ? $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}"
            : $"{time.Minutes}:{time.Seconds:00}";
    }

    /// <summary>
    /// A length in seconds as the raw number, e.g. "90s".
    /// </summary>
    public static string DisplayTimeDebug(int seconds)
    {
        return seconds + "s";
    }

    /// <summary>
    /// count distinct integers drawn from min to max inclusive, e.g. (1, 4, 2) may give {3, 1}.
    /// </summary>
    public static int[] UniqueRandomArray(int min, int max, int count)
    {
        return Enumerable.Range(min, max - min + 1).OrderBy(i => UnityEngine.Random.value).Take(count).ToArray();
    }

    /// <summary>
    /// Local position then local Euler angles, six floats; the save code reads them back in this
    /// order.
    /// </summary>
    public static float[] TransformToFloatArray(Transform transform)
    {
        Vector3 position = transform.localPosition;
        Vector3 angles = transform.localEulerAngles;
        return new float[] { position.x, position.y, position.z, angles.x, angles.y, angles.z };
    }

    public static string Translate(LocalizedString text)
    {
        return text.GetLocalizedString();
    }

    /// <summary>
    /// The localized text formatted with the formatter's members, e.g. "{InteractableName}".
    /// </summary>
    public static string Translate(LocalizedString text, object formatter)
    {
        return text.GetLocalizedString(formatter);
    }

    /// <summary>
    /// Shows or hides a panel with a fade of its CanvasGroup in unscaled time; a panel hidden with a
    /// fade is deactivated once faded out, one hidden at once (duration 0, as its scene starts)
    /// stays active so that its children's first frame runs whole. The previous fade held in tween
    /// is killed first.
    /// </summary>
    public static void OpenUIwithCrossFade(GameObject ui, ref Tween tween, bool open, float duration)
    {
        tween?.Kill();
        tween = CrossFade(ui, open, duration);
    }

    public static void OpenUIwithCrossFade(GameObject ui, bool open, float duration)
    {
        CrossFade(ui, open, duration);
    }

    private static Tween CrossFade(GameObject ui, bool open, float duration)
    {
        CanvasGroup group = ui.GetComponent<CanvasGroup>();
        if (group == null)
            group = ui.AddComponent<CanvasGroup>();

        if (open)
            ui.SetActive(true);
        group.interactable = open;
        group.blocksRaycasts = open;
        return group.DOFade(open ? 1f : 0f, duration).SetUpdate(true).OnComplete(() =>
        {
            if (!open && duration > 0)
                ui.SetActive(false);
        });
    }
}
