// Stand-in for DOTween: the extension methods the scripts call (settings, control, shortcuts on engine objects).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// SetEase on a Sequence is ignored in this stub, unlike DOTween, which applies the ease to
        /// the whole Sequence as one timeline.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null && !(t is Sequence)) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        { if (t != null) { t.loops = loops; t.loopType = loopType; } return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        { if (t != null) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; } return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        // The end value given becomes the start (set at once); isRelative adds it to the current value.
        public static Tweener From(this Tweener t, bool isRelative = false) { t?.DoFrom(isRelative); return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.InsertCallback(s.duration, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t?.DoKill(complete); }
        public static bool IsActive(this Tween t) => t != null && t.active;
    }

    public static class ShortcutExtensions
    {
        // Transform
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => ValueTweener<Vector3>.Vector(() => target.position, v => target.position = v, endValue, duration, target, snapping);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => ValueTweener<float>.Float(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, target, snapping);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => ValueTweener<Vector3>.Vector(() => target.localPosition, v => target.localPosition = v, endValue, duration, target, snapping);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => ValueTweener<float>.Float(() => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, target, snapping);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => ValueTweener<float>.Float(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, target, snapping);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => ValueTweener<Vector3>.Vector(() => target.localScale, v => target.localScale = v, endValue, duration, target);
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        // Shortest way round to the given local euler angles.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => ValueTweener<Quaternion>.Rotation(() => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, target);

        // Camera
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => ValueTweener<float>.Float(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, target);

        // SpriteRenderer, Image, Material colours
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => ValueTweener<Color>.Colour(() => target.color, c => target.color = c, endValue, duration, target);
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => ValueTweener<float>.Float(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, target);
        public static Tweener DOFade(this Image target, float endValue, float duration)
            => ValueTweener<float>.Float(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, target);
        public static Tweener DOFade(this Material target, float endValue, string property, float duration)
            => ValueTweener<float>.Float(() => target.GetColor(property).a, a => { var c = target.GetColor(property); c.a = a; target.SetColor(property, c); }, endValue, duration, target);

        // Kills the tweens whose target is this component (shortcut tweens target the object they were called on).
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
