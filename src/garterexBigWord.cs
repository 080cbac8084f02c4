/*
 * Animates one menu word built from ink-sprite renderers among its children. AnimIn01 sets the
 * start alpha, scale and position, then tweens each toward its target over 0.3 seconds on the
 * General time scale. FadeAway tweens every renderer's intensity to zero. Awake must run before
 * either call, because it collects the renderers they loop over.
 */
using DG.Tweening;
using UnityEngine;

public class garterexBigWord : MonoBehaviour
{
    const float AnimationDeltaTime = 0.3f;

    a3InkSpriterMkIIIRenderer[] renderers;

    void Awake()
    {
        renderers = GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();
    }

    public void AnimIn01(float fromAlpha, float toAlpha, Vector2 fromPosition, Vector2 toPosition, Vector2 fromScale, Vector2 toScale)
    {
        foreach (var i in renderers)
        {
            i.SetMultiplierAlpha(fromAlpha);
            i.TweenIntenstiy(TimeScaleTree.ScaleType.General, toAlpha, AnimationDeltaTime, 0f, null);
        }

        // Stops DOTween tweens targeting this transform before the start scale and position are
        // snapped, so a repeated call restarts from the given from-values.
        transform.DOKill();
        transform.localScale = fromScale;
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, transform, toScale, AnimationDeltaTime).SetEase(Ease.OutCubic);
        transform.position = fromPosition;
        TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, transform, toPosition, AnimationDeltaTime, false).SetEase(Ease.OutCubic);
    }

    public void FadeAway()
    {
        foreach (var i in renderers)
        {
            i.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, AnimationDeltaTime, 0f, null);
        }
    }
}
