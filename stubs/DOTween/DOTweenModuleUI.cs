// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): the tween shortcuts on
// CanvasGroup, Image and RectTransform that the game calls. DOFade tweens only the alpha;
// DOBlendableColor adds its change to the color, so several can run on one Image together.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut returns a plain Tweener, where DOTween returns a typed TweenerCore that also
    /// exposes the start and end values; code that needs those fields finds no such type here.
    /// </summary>
    public static class DOTweenModuleUI
    {
        private static float Snap(float value, bool snapping)
        {
            return snapping ? Mathf.Round(value) : value;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.SetTarget(DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration), target);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            var tween = DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration);
            return ShortcutExtensions.SetTarget(tween, target);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            var tween = new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
            return ShortcutExtensions.SetTarget(DOTween.Add(tween), target);
        }

        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration)
        {
            Color start = target.color;
            Color change = new Color(endValue.r - start.r, endValue.g - start.g, endValue.b - start.b, endValue.a - start.a);
            Color applied = new Color(0f, 0f, 0f, 0f);
            var tween = new ValueTweener<Color>(() => applied, x =>
            {
                Color c = target.color;
                target.color = new Color(c.r + x.r - applied.r, c.g + x.g - applied.g, c.b + x.b - applied.b, c.a + x.a - applied.a);
                applied = x;
            }, change, duration, DOTween.Lerp);
            return ShortcutExtensions.SetTarget(DOTween.Add(tween), target);
        }

        /// <summary>The end value is kept within 0 and 1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return ShortcutExtensions.SetTarget(DOTween.To(() => target.fillAmount, f => target.fillAmount = f, endValue, duration), target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var tween = DOTween.To(() => target.sizeDelta, v => target.sizeDelta = new Vector2(Snap(v.x, snapping), Snap(v.y, snapping)), endValue, duration);
            return ShortcutExtensions.SetTarget(tween, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOTween.To(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(p.x, Snap(y, snapping));
            }, endValue, duration);
            return ShortcutExtensions.SetTarget(tween, target);
        }
    }
}
