// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the tween shortcuts on Transform and
// Material that the game calls. Each tween has its component as target, so it is killed if that
// is destroyed. snapping rounds the tweened values to whole numbers.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcuts return a plain Tweener rather than DOTween's typed TweenerCore.
    /// </summary>
    public static class ShortcutExtensions
    {
        private static float Snap(float value, bool snapping)
        {
            return snapping ? Mathf.Round(value) : value;
        }

        internal static T SetTarget<T>(T tween, Object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var tween = new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping)), endValue, duration, DOTween.Lerp);
            return SetTarget(DOTween.Add(tween), target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Snap(x, snapping), p.y, p.z);
            }, endValue, duration);
            return SetTarget(tween, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, Snap(y, snapping), p.z);
            }, endValue, duration);
            return SetTarget(tween, target);
        }

        /// <summary>Turns by the shortest way to the given local euler angles.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var tween = new ValueTweener<Quaternion>(() => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);
            return SetTarget(DOTween.Add(tween), target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var tween = new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);
            return SetTarget(DOTween.Add(tween), target);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            // There is no HasProperty check: for a property the material lacks, this still makes a
            // tween, where DOTween logs the missing property and returns null.
            return SetTarget(DOTween.To(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration), target);
        }
    }
}
