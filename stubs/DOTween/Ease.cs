// Stand-in for DOTween's DG.Tweening.Ease with the ease curves the game uses (the standard
// Penner equations) and easing by an AnimationCurve.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InOutSine,
        InQuad,
        OutQuad,
        OutCubic,
        InOutCubic,
        InQuart
    }

    internal static class EaseFunctions
    {
        /// <summary>Eased value of a progress t from 0 to 1.</summary>
        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null) return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.InOutCubic:
                    if (t < 0.5f) return 4f * t * t * t;
                    t = -2f * t + 2f;
                    return 1f - t * t * t / 2f;
                case Ease.InQuart:
                    return t * t * t * t;
                default:
                    return t;
            }
        }
    }
}
