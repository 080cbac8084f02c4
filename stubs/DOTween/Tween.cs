// Stand-in for DOTween: the tween object model (Tween, Tweener, Sequence) with delays, loops, eases and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        internal object target, id;
        internal float delay, duration, delayElapsed, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType;
        internal bool isIndependentUpdate, autoKill = true, active = true, started, isComplete;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        // Length on a sequence's timeline: delay plus every loop (an endless tween counts one loop).
        internal float FullDuration => delay + (loops < 0 ? duration : duration * Math.Max(1, loops));

        internal virtual void Startup() {}
        internal abstract void Render(int loop, float pos);
        internal virtual void ResetForLoop() { elapsed = 0; completedLoops = 0; isComplete = false; }

        // Top-level: time passes through the delay first, then the tween itself.
        internal void Advance(float dt)
        {
            if (!active || isComplete) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay; delayElapsed = delay;
            }
            SetElapsed(elapsed + dt);
        }

        // Inside a sequence: local time counts from the start of the tween's delay.
        internal void GotoLocal(float t)
        {
            if (t < delay) return;
            SetElapsed(t - delay);
        }

        internal void SetElapsed(float e)
        {
            if (!active || isComplete) return;
            if (!started) { started = true; Startup(); DOTween.Call(onStart); if (!active) return; }
            bool endless = loops < 0;
            int n = endless ? int.MaxValue : Math.Max(1, loops);
            if (!endless && e > duration * n) e = duration * n;
            elapsed = e;
            int loop; float pos;
            bool done = !endless && e >= duration * n;
            if (done) { loop = n - 1; pos = duration; }
            else if (duration <= 0) { loop = 0; pos = 0; }
            else { loop = (int)(e / duration); pos = e - loop * duration; }
            while (completedLoops < loop && active) { Render(completedLoops, duration); completedLoops++; }
            if (!active) return;
            Render(loop, pos);
            if (!active) return;
            DOTween.Call(onUpdate);
            if (done && active)
            {
                isComplete = true;
                DOTween.Call(onComplete);
                if (parent == null && autoKill) DoKill(false);
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !isComplete && loops >= 0)
            {
                bool keep = autoKill; autoKill = false;
                if (delayElapsed < delay) delayElapsed = delay;
                SetElapsed(float.MaxValue);
                autoKill = keep;
            }
            if (!active) return;
            active = false;
            (this as Sequence)?.KillNested();
            DOTween.Remove(this);
            DOTween.Call(onKill);
        }

        // A tween whose target object was destroyed stops quietly (as DOTween's safe mode does).
        internal bool TargetGone()
        {
            if (target is UnityEngine.Object o && o == null)
            {
                if (parent == null) DoKill(false); else active = false;
                return true;
            }
            return false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void DoFrom(bool isRelative);
    }

    // A tweener of one value through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter; readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp; readonly Func<T, T, T> add;
        internal Func<T, T> snap;
        T startValue, endValue; bool valuesReady;

        ValueTweener(Func<T> getter, Action<T> setter, T end, float duration, object target, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; endValue = end; this.duration = duration; this.target = target;
            this.lerp = lerp; this.add = add;
            DOTween.Add(this);
        }

        internal static ValueTweener<float> Float(Func<float> g, Action<float> s, float end, float duration, object target, bool snapping = false)
        {
            var t = new ValueTweener<float>(g, s, end, duration, target, (a, b, k) => a + (b - a) * k, (a, b) => a + b);
            if (snapping) t.snap = x => Mathf.Round(x);
            return t;
        }

        internal static ValueTweener<Vector3> Vector(Func<Vector3> g, Action<Vector3> s, Vector3 end, float duration, object target, bool snapping = false)
        {
            var t = new ValueTweener<Vector3>(g, s, end, duration, target, (a, b, k) => a + (b - a) * k, (a, b) => a + b);
            if (snapping) t.snap = v => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            return t;
        }

        internal static ValueTweener<Color> Colour(Func<Color> g, Action<Color> s, Color end, float duration, object target)
            => new ValueTweener<Color>(g, s, end, duration, target,
                (a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        internal static ValueTweener<Quaternion> Rotation(Func<Quaternion> g, Action<Quaternion> s, Quaternion end, float duration, object target)
            => new ValueTweener<Quaternion>(g, s, end, duration, target, (a, b, k) => Quaternion.Slerp(a, b, k), (a, b) => a * b);

        internal override void Startup()
        {
            if (valuesReady) return;
            if (TargetGone()) return;
            startValue = getter(); valuesReady = true;
        }

        // From: the given value becomes the start and is set at once; the current value becomes the end.
        internal override void DoFrom(bool isRelative)
        {
            if (TargetGone()) return;
            T current = getter();
            startValue = isRelative ? add(current, endValue) : endValue;
            endValue = current; valuesReady = true;
            Set(startValue);
        }

        internal override void Render(int loop, float pos)
        {
            if (TargetGone()) return;
            float t = duration <= 0 ? 1f : pos / duration;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            float k = EaseManager.Evaluate(ease, t);
            if (loopType == LoopType.Incremental) k += loop;
            Set(k == 1f ? endValue : k == 0f ? startValue : lerp(startValue, endValue, k));
        }

        void Set(T v) => setter(snap != null ? snap(v) : v);
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        int curLoop = -1; float curPos = -1f;

        /// <summary>
        /// A sequence's ease, whether this one or one set later, never reaches Render, which moves
        /// the playhead linearly. DOTween eases a sequence's whole timeline. Loop types are also
        /// ignored here: a Yoyo sequence replays forward on every loop, where DOTween plays every
        /// second loop backwards.
        /// </summary>
        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(float at, Tween t)
        {
            if (t == null) return;
            t.parent = this;
            DOTween.Remove(t);
            items.Add((at, t, null));
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void InsertCallback(float at, TweenCallback cb)
        {
            items.Add((at, null, cb));
            duration = Math.Max(duration, at);
        }

        internal override void ResetForLoop()
        {
            base.ResetForLoop();
            curLoop = -1; curPos = -1f;
            foreach (var it in items) it.tween?.ResetForLoop();
        }

        // Moves the sequence's playhead forward to pos: callbacks passed fire, nested tweens are brought to their local time.
        internal override void Render(int loop, float pos)
        {
            if (loop != curLoop)
            {
                if (curLoop >= 0) foreach (var it in items) it.tween?.ResetForLoop();
                curLoop = loop; curPos = -1f;
            }
            float from = curPos;
            curPos = pos;
            foreach (var it in items.ToArray())
            {
                if (!active) return;
                if (it.tween == null) { if (it.at > from && it.at <= pos) DOTween.Call(it.callback); }
                else if (pos >= it.at && it.tween.active) it.tween.GotoLocal(pos - it.at);
            }
        }

        internal void KillNested() { foreach (var it in items) if (it.tween != null) { it.tween.active = false; (it.tween as Sequence)?.KillNested(); } }
    }
}
