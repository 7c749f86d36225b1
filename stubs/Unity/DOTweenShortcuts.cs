// Stand-in for DOTween: the shortcut extensions (Transform, RectTransform, Graphic) and the tween settings and controls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's move and anchor shortcuts take an optional snapping flag that rounds values to
        /// whole numbers, but these omit it, so values are never snapped.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Tweener.Create(t, () => t.localScale, v => t.localScale = v, endValue, duration, TweenManager.Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleZ(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localScale.z, z => { var s = t.localScale; s.z = z; t.localScale = s; }, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Float(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }

        // Kills the tweens whose target is this component; complete jumps them to their end first.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        private static Tweener Float(object target, System.Func<float> getter, System.Action<float> setter, float end, float duration)
        {
            return Tweener.Create(target, getter, setter, end, duration, TweenManager.Lerp);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t.SetEase(ease, 1.70158f, 0f);
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            return t.SetEase(ease, overshoot, 0f);
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t._ease = ease;
            t._overshoot = amplitude;
            t._period = period;
            return t;
        }

        // loops: -1 is infinite, 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t._loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t._loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t._delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // complete: jump to the end first (firing OnComplete); infinite loops are killed as they are. Nested tweens are left to their sequence.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t._active || t._parent != null) return;
            if (complete && t._loops >= 0)
            {
                t._delayElapsed = t._delay;
                t.Goto(t.FullDuration);
            }
            t.DoKill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t._active && !t._complete;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }

        private sealed class TweenWait : CustomYieldInstruction
        {
            private readonly Tween _tween;

            public TweenWait(Tween t)
            {
                _tween = t;
            }

            public override bool keepWaiting
            {
                get { return _tween._active && !_tween._complete; }
            }
        }
    }
}
