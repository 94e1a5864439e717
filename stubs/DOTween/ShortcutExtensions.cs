// Stand-in for DOTween's shortcut extensions (DOMove, DOScale, DOFade, DOAnchorPos...) on engine components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    static class Shortcuts
    {
        internal static Tweener Make(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float start = 0f, to = end;
            Tweener tw = null;
            tw = new Tweener(target, duration, () => { start = get(); to = tw.isRelative ? start + end : end; }, e => set(start + (to - start) * e));
            return tw;
        }

        internal static Tweener Make(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration)
        {
            Vector2 start = Vector2.zero, to = end;
            Tweener tw = null;
            tw = new Tweener(target, duration, () => { start = get(); to = tw.isRelative ? start + end : end; }, e => set(start + (to - start) * e));
            return tw;
        }

        internal static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 start = Vector3.zero, to = end;
            Tweener tw = null;
            tw = new Tweener(target, duration, () => { start = get(); to = tw.isRelative ? start + end : end; }, e => set(start + (to - start) * e));
            return tw;
        }

        internal static Tweener Make(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            Color start = default(Color);
            return new Tweener(target, duration, () => start = get(),
                e => set(new Color(start.r + (end.r - start.r) * e, start.g + (end.g - start.g) * e, start.b + (end.b - start.b) * e, start.a + (end.a - start.a) * e)));
        }

        // A value that leaves its start by offset(t) and comes back to it at the end (punch and shake).
        internal static Tweener Wave(object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<float, Vector3> offset)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = get(), e => set(e >= 1f ? start : start + offset(e))) { ease = Ease.Linear };
        }

        /// <summary>
        /// This stub's punch is a damped sine wave with vibrato half-turns, and elasticity only
        /// scales its size between half and full strength. DOTween instead moves the value through
        /// a series of shrinking points, and uses elasticity for how far it swings back past the
        /// start.
        /// </summary>
        internal static Vector3 Punch(Vector3 punch, float t, int vibrato, float elasticity)
        {
            return punch * ((float)Math.Sin(t * Math.PI * Math.Max(vibrato, 1)) * (1f - t) * Mathf.Clamp01(0.5f + elasticity * 0.5f));
        }

        /// <summary>
        /// The shake here is a fixed sine and cosine pattern, so the same call always gives the
        /// same motion and the randomness argument of the shake shortcuts is ignored. DOTween picks
        /// a random direction for each shake step within that angle.
        /// </summary>
        internal static Vector3 Shake(Vector3 strength, float t, int vibrato, bool fadeOut)
        {
            double a = t * Math.PI * 2 * Math.Max(vibrato, 1);
            float k = fadeOut ? 1f - t : 1f;
            return new Vector3(strength.x * (float)Math.Sin(a) * k, strength.y * (float)Math.Cos(a * 1.3) * k, strength.z * (float)Math.Sin(a * 0.7) * k);
        }

        internal static Tweener Rotate(Transform tr, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Quaternion startRot = Quaternion.identity;
            Vector3 from = Vector3.zero, to = end;
            return new Tweener(tr, duration, () =>
            {
                startRot = local ? tr.localRotation : tr.rotation;
                from = startRot.eulerAngles;
                if (mode == RotateMode.Fast)
                    to = new Vector3(from.x + Mathf.DeltaAngle(from.x, end.x), from.y + Mathf.DeltaAngle(from.y, end.y), from.z + Mathf.DeltaAngle(from.z, end.z));
            }, e =>
            {
                Quaternion q = mode == RotateMode.LocalAxisAdd ? startRot * Quaternion.Euler(end * e) : Quaternion.Euler(from + (to - from) * e);
                if (local)
                    tr.localRotation = q;
                else
                    tr.rotation = q;
            });
        }
    }

    public static class ShortcutExtensions
    {
        // Transform
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.position, v => target.position = v, endValue, duration); }
        /// <summary>
        /// The snapping flag of every shortcut in this stub is ignored, so values always move
        /// smoothly. In DOTween, true rounds them to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration); }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration); }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration); }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return Shortcuts.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration); }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration); }
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Shortcuts.Rotate(target, false, endValue, duration, mode); }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Shortcuts.Rotate(target, true, endValue, duration, mode); }
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        { return Shortcuts.Wave(target, () => target.localScale, v => target.localScale = v, duration, t => Shortcuts.Punch(punch, t, vibrato, elasticity)); }
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        { return Shortcuts.Wave(target, () => target.localPosition, v => target.localPosition = v, duration, t => Shortcuts.Punch(punch, t, vibrato, elasticity)); }
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        { return target.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut); }
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        { return Shortcuts.Wave(target, () => target.localScale, v => target.localScale = v, duration, t => Shortcuts.Shake(strength, t, vibrato, fadeOut)); }
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        { return Shortcuts.Wave(target, () => target.localPosition, v => target.localPosition = v, duration, t => Shortcuts.Shake(new Vector3(strength, strength, 0f), t, vibrato, fadeOut)); }

        // Jumps numJumps times with the given height on the way to endValue.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            int jumps = Math.Max(numJumps, 1);
            return new Tweener(target, duration, () => start = target.position, e =>
            {
                float u = e >= 1f ? 0f : e * jumps - (float)Math.Floor(e * jumps);
                Vector3 p = start + (endValue - start) * e;
                p.y += jumpPower * 4f * u * (1f - u);
                target.position = p;
            }) { ease = Ease.Linear };
        }

        // Any component: the tweens whose target it is.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            var found = DOTween.Find(target);
            foreach (Tween t in found)
                t.Complete();
            return found.Count;
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration); }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration); }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration); }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration); }
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shortcuts.Wave(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration,
                t => Shortcuts.Shake(new Vector3(strength.x, strength.y, 0f), t, vibrato, fadeOut));
        }

        // UI and renderers
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration); }
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration); }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        { return Shortcuts.Make(target, () => target.color, c => target.color = c, endValue, duration); }
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration); }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        { return Shortcuts.Make(target, () => target.color, c => target.color = c, endValue, duration); }
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.value, v => target.value = v, endValue, duration); }
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue, duration); }
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        { return Shortcuts.Make(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration); }
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        { return Shortcuts.Make(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration); }

        // Types the text out from the current text to endValue.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // richTextEnabled is ignored here, so rich-text tags are cut through character by
            // character. DOTween, when it is true, treats each tag as one step and does not show
            // half-written tags.
            string from = string.Empty;
            return new Tweener(target, duration, () => from = target.text ?? string.Empty, e =>
            {
                int n = (int)Math.Round(endValue.Length * Mathf.Clamp01(e));
                target.text = n >= endValue.Length ? endValue : endValue.Substring(0, n) + (n < from.Length ? from.Substring(n) : string.Empty);
            }) { ease = Ease.Linear };
        }
    }
}
