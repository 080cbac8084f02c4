/*
 * Fades a loading overlay in and out by tweening the DissolveAmount of a UIDissolve component on
 * the same object. FadeToAdvance kills any running fade, then tweens from the current amount to
 * the target on the Moment time scale. A finished fade-out picks a fresh random dissolve direction
 * for the next cycle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvroVel.UIDissolve;
using DG.Tweening;

#pragma warning disable 649

public class a3HUDLoading : MonoBehaviour
{
    [NonSerialized] public float ShowFadeTime = 0.7f;
    [NonSerialized] public float HideFadeTime = 0.5f;
    private UIDissolve m_Dissolve;

    private Tweener m_FadeTween;
    public Tweener CachedTweener => m_FadeTween;

    private void Awake()
    {
        m_Dissolve = GetComponent<UIDissolve>();
        m_Dissolve.DissolveOffsetDir = UnityEngine.Random.insideUnitCircle.normalized;
    }

    public void FadeToAdvance(
        bool isFadeIn, float delay = 0f, float duration = 1f
        , Action onComplete = null, Action onCompleteAfterDelay = null)
    {
        // Killing the previous tween keeps two fades from writing DissolveAmount at once, and the
        // new one starts from wherever the old one stopped.
        if (m_FadeTween != null && m_FadeTween.IsActive())
        {
            m_FadeTween.Kill();
        }

        float target = isFadeIn ? -0.08f : 1.3f;
        float fadeTime = isFadeIn ? ShowFadeTime : HideFadeTime;
        // The duration argument scales the base time, so a fade-in with duration 2 lasts 0.7 × 2 =
        // 1.4 s.
        fadeTime *= duration;
        var dissolveTween = TimeScaleDOTween.VirtualFloat(
            TimeScaleTree.ScaleType.Moment, m_Dissolve.DissolveAmount, target, fadeTime,
            (x) =>
            {
                m_Dissolve.DissolveAmount = x;
                m_Dissolve.SetDirty();
            });

        m_FadeTween = dissolveTween.SetDelay(delay).SetEase(Ease.Linear)
            .OnComplete(
                () =>
                {
                    if (!isFadeIn)
                    {
                        // -0.08f don't change dir cuz its hides entire sprite
                        m_Dissolve.DissolveOffsetDir = UnityEngine.Random.insideUnitCircle.normalized;
                    }

                    if (onComplete != null) onComplete();
                })
            .OnStart(
                () =>
                {
                    // OnStart fires once the delay has elapsed, so this callback runs when the
                    // dissolve actually begins to move.
                    if (onCompleteAfterDelay != null) onCompleteAfterDelay();
                });
    }
}
