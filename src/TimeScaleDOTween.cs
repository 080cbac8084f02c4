/*
 * Creates DOTween tweens through static wrappers and keeps each one running at the speed of one
 * TimeScaleTree channel. Each wrapper builds the tween with the usual DOTween call and records it
 * with its ScaleType through Register. It then returns the tween so callers can chain settings.
 * Every frame, Update copies the chosen channel's scale into each recorded tween's timeScale and
 * drops tweens that are no longer active. The scene instance must have run Awake before any
 * wrapper is called, because Register goes through Instance.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class TimeScaleDOTween : MonoBehaviour
{
    private static TimeScaleDOTween mInstance;
    public static TimeScaleDOTween Instance => mInstance;
    /// <summary>
    /// Tweens paired with the channel that drives them; an entry leaves the list only in Update,
    /// once its tween is no longer active.
    /// </summary>
    private readonly List<DOTweenPair> mPairLs = new List<DOTweenPair>();

    private struct DOTweenPair
    {
        public Tween DoTween;
        public TimeScaleTree.ScaleType ScaleType;
    }

    private void Awake() => mInstance = this;

    private void Update()
    {
        // Walking backwards lets RemoveAt delete an entry without skipping the one after it.
        for(int i = mPairLs.Count - 1; i >= 0; i--)
        {
            if(!mPairLs[i].DoTween.IsActive())
                mPairLs.RemoveAt(i);
            else
            {
                // The timeScale is rewritten every frame, so a change to a TimeScaleTree channel
                // reaches the tween on the next Update, and any timeScale a caller sets on a
                // registered tween is overwritten. Indexing the list returns a copy of the struct,
                // but DoTween is a reference, so the assignment still reaches the live tween.
                switch(mPairLs[i].ScaleType)
                {
                    case TimeScaleTree.ScaleType.General:
                        mPairLs[i].DoTween.timeScale = TimeScaleTree.GeneralScale;
                        break;
                    case TimeScaleTree.ScaleType.Moment:
                        mPairLs[i].DoTween.timeScale = TimeScaleTree.MomentScale;
                        break;
                    case TimeScaleTree.ScaleType.Pause:
                        mPairLs[i].DoTween.timeScale = TimeScaleTree.PauseScale;
                        break;
                    // Only the three enum values are handled; any other value throws here, inside
                    // Update.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
    }

    public static Sequence CreateSequence(TimeScaleTree.ScaleType scaleType)
    {
        var sequence = DOTween.Sequence();
        Register(sequence, scaleType);
        return sequence;
    }

    public static Tweener VirtualFloat(TimeScaleTree.ScaleType scaleType, float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
    {
        var res = DOVirtual.Float(from, to, duration, onVirtualUpdate);
        Register(res, scaleType);
        return res;
    }

    public static Tween DelayedCall(TimeScaleTree.ScaleType scaleType, float delay, TweenCallback onCallback)
    {
        // The true argument makes the delay ignore Unity's Time.timeScale, so its pace comes only
        // from the channel scale applied in Update.
        var res = DOVirtual.DelayedCall(delay, onCallback, true);
        Register(res, scaleType);
        return res;
    }
    
    public static Tweener DOOrthoSize(TimeScaleTree.ScaleType scaleType, Camera target, float endValue, float duration)
    {
        var res = target.DOOrthoSize(endValue, duration);
        Register(res, scaleType);
        return res;
    }

    public static Tweener DOLocalMove(TimeScaleTree.ScaleType scaleType, Transform target, Vector3 endValue, float duration, bool snapping = false)
    {
        var res = target.DOLocalMove(endValue, duration, snapping);
        Register(res, scaleType);
        return res;
    }
    public static Tweener DOLocalRotate(TimeScaleTree.ScaleType scaleType, Transform target, Vector3 endValue, float duration)
    {
        var res = target.DOLocalRotate(endValue, duration);
        Register(res, scaleType);
        return res;
    }

    public static Tweener DOScale(TimeScaleTree.ScaleType scaleType, Transform target, Vector3 endValue, float duration)
    {
        var res = target.DOScale(endValue, duration);
        Register(res, scaleType);
        return res;
    }

    public static Tweener DOLocalMoveX(TimeScaleTree.ScaleType scaleType, Transform target, float endValue, float duration,
        bool snapping = false)
    {
        var res = target.DOLocalMoveX(endValue, duration, snapping);
        Register(res, scaleType);
        return res;
    }
    public static Tweener DOLocalMoveY(TimeScaleTree.ScaleType scaleType, Transform target, float endValue, float duration,
        bool snapping = false)
    {
        var res = target.DOLocalMoveY(endValue, duration, snapping);
        Register(res, scaleType);
        return res;
    }

    public static Tweener DOMoveY(TimeScaleTree.ScaleType scaleType, Transform target, float endValue, float duration,
        bool snapping = false)
    {
        var tweener = target.DOMoveY(endValue, duration, snapping);
        Register(tweener, scaleType);
        return tweener;
    }

    public static Tweener DOMove(TimeScaleTree.ScaleType scaleType, Transform target, Vector3 endValue, float duration, 
        bool snapping = false)
    {
        var tweener = target.DOMove(endValue, duration, snapping);
        Register(tweener, scaleType);
        return tweener;
    }

    public static Tweener DOFade(TimeScaleTree.ScaleType scaleType, SpriteRenderer target, float endValue, float duration)
    {
        var tweener = target.DOFade(endValue, duration);
        Register(tweener, scaleType);
        return tweener;
    }
    
    public static Tweener DOFade(TimeScaleTree.ScaleType scaleType, Image target, float endValue, float duration)
    {
        var tweener = target.DOFade(endValue, duration);
        Register(tweener, scaleType);
        return tweener;
    }

    public static Tweener DOFade(TimeScaleTree.ScaleType scaleType, Material target, string varName, float endValue, float duration)
    {
        // DOTween's Material overload takes the property name between the end value and the
        // duration, so the arguments are reordered here.
        var tweener = target.DOFade(endValue, varName, duration);
        Register(tweener, scaleType);
        return tweener;
    }

    public static Tweener DOColor(TimeScaleTree.ScaleType scaleType, SpriteRenderer target, Color endValue, float duration)
    {
        var tweener = target.DOColor(endValue, duration);
        Register(tweener, scaleType);
        return tweener;
    }

    public static Tweener To(TimeScaleTree.ScaleType scaleType, Func<float> getter, Action<float> setter, float endValue, float duration)
    {
        // The lambdas forward to the supplied getter and setter each time DOTween reads or writes
        // the value.
        var tweener = DOTween.To(() => getter(), value => setter(value), endValue, duration);
        Register(tweener, scaleType);
        return tweener;
    }

    /// <summary>
    /// Adds the pair to the shared instance's list; with no instance yet, Instance is null and this
    /// throws NullReferenceException. The channel scale is first applied at the next Update, not at
    /// registration.
    /// </summary>
    private static void Register(Tween doTween, TimeScaleTree.ScaleType scaleType)
    {
        DOTweenPair pair;
        pair.DoTween = doTween;
        pair.ScaleType = scaleType;
        Instance.mPairLs.Add(pair);
    }
}
