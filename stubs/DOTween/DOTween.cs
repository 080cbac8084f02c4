// Stand-in for DOTween: a small working tween engine driven by the player loop (DOTween, DOVirtual, enums, driver).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    // The full set of ease names: besides the ones the scripts use, a BT script can name any of them (BtCameraEnter).
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DG.Tweening.Core.DOTweenComponent driver;
        static bool hadDriver;

        public static Tweener To(DG.Tweening.Core.DOGetter<float> getter, DG.Tweening.Core.DOSetter<float> setter, float endValue, float duration)
            => ValueTweener<float>.Float(() => getter(), v => setter(v), endValue, duration, null);

        public static Sequence Sequence() { var s = new Sequence(); Add(s); return s; }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.DoKill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) if (t.active && t.parent == null) t.DoKill(complete);
            foreach (var t in all) t.active = false;
            tweens.Clear();
            return all.Length;
        }

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                // The driver is gone (first use, or the engine was reset): start clean with a new one.
                if (hadDriver) { foreach (var old in tweens) old.active = false; tweens.Clear(); }
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DG.Tweening.Core.DOTweenComponent>();
                hadDriver = true;
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        // Advances every top-level tween of this update type; tweens made during the step wait for the next one.
        internal static void Step(UpdateType type, float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) { if (t.parent != null) tweens.Remove(t); continue; }
                if (t.updateType != type) continue;
                t.Advance((t.isIndependentUpdate ? unscaledDt : dt) * t.timeScale);
            }
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (System.Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return ValueTweener<float>.Float(() => v, x => { v = x; if (onVirtualUpdate != null) onVirtualUpdate(x); }, to, duration, null);
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(delay).AppendCallback(callback);
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The hidden object's behaviour that drives all tweens from the player loop.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Step(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        void FixedUpdate() => DOTween.Step(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
        void LateUpdate() => DOTween.Step(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
    }
}

// Only imported by the scripts (using directive); nothing of it is called.
namespace DG.Tweening.Plugins.Options { internal static class Placeholder {} }
