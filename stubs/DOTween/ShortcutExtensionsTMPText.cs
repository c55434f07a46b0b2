// Stand-in for DOTween's TextMesh Pro shortcuts (DG.Tweening.ShortcutExtensionsTMPText): DOFade
// (alpha only) and DOColor on TMP_Text, as the game calls them.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            var tween = DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration);
            return ShortcutExtensions.SetTarget(tween, target);
        }

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            var tween = new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
            return ShortcutExtensions.SetTarget(DOTween.Add(tween), target);
        }
    }
}
