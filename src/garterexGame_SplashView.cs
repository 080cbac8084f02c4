/*
 * Plays the boot splash: over a background, a publisher stamp and then an author stamp each slam
 * in, hold and fade out, after which the background fades. Show stores the completion callback and
 * starts the coroutine. The callback fires as the background fade begins, and the view deactivates
 * itself once that fade finishes. All waits and tweens run on the General time scale. In debug
 * builds or the editor, most durations are divided by three.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class garterexGame_SplashView : MonoBehaviour
{
    public a3InkSpriterMkIIIRenderer Publisher;
    public a3InkSpriterMkIIIRenderer Author;
    public a3InkSpriterMkIIIRenderer BackGround;
    public bool FastMode = true; // 除錯用途, 調快動畫

    private Action _onCompleted;

    private void Awake()
    {
        // This overrides the inspector value, so FastMode is on only in debug builds or in the
        // editor.
        FastMode = Debug.isDebugBuild || Application.isEditor;
    }
    
    public void Show(Action a)
    {
        _onCompleted = a;
        gameObject.SetActive(true);
        StartCoroutine(DisplayCycle());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator DisplayCycle()
    {
        BackGround.SetMultiplierAlpha(1f);
        Publisher.SetMultiplierAlpha(0f);
        Author.SetMultiplierAlpha(0f);

        // Initial pause of 0.4, or about 0.133 in fast mode.
        var duration = 0.4f;
        if (FastMode)
            duration /= 3f;
        yield return TimeScaleTree.WaitFor(duration, TimeScaleTree.ScaleType.General);
            
        yield return StampIn(Publisher);
        yield return StampIn(Author);

        duration = 0.4f;
        if (FastMode)
            duration /= 3f;
        BackGround.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, duration);

        // The callback fires before the final wait, so the next state can start while the
        // background is still fading. Show must be given a non-null callback.
        _onCompleted.Invoke();
        
        yield return TimeScaleTree.WaitFor(duration, TimeScaleTree.ScaleType.General);

        gameObject.SetActive(false);
    }

    private IEnumerator StampIn(a3InkSpriterMkIIIRenderer stamp)
    {
        var growDuration = 0.2f;
        var shrinkDuration = 0.8f;
        var fadeDuration = 0.4f;
        if (FastMode)
        {
            growDuration /= 3f;
            shrinkDuration /= 3f;
            fadeDuration /= 3f;
        }

        var originalScale = stamp.transform.localScale;
        // The stamp starts at 1.4x scale and shrinks to 0.96x while it fades in. It then settles
        // back to its original scale in 0.1, with a stamp sound. At normal speed each stamp takes
        // 0.2 grow, 0.8 hold and 0.4 fade, 1.4 in total. The 0.1 settle is never divided by three.
        stamp.transform.localScale = originalScale * 1.4f;
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, stamp.transform, originalScale * 0.96f,
                growDuration).SetEase(Ease.Linear);
        stamp.TweenIntenstiy(TimeScaleTree.ScaleType.General, 1f, growDuration);

        yield return TimeScaleTree.WaitFor(growDuration, TimeScaleTree.ScaleType.General);
        garterexAudio.PlayOnCamera("Play_UI_Stamp");
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, stamp.transform, originalScale, 0.1f)
            .SetEase(Ease.Linear);

        yield return TimeScaleTree.WaitFor(shrinkDuration, TimeScaleTree.ScaleType.General);
        stamp.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, fadeDuration);

        yield return TimeScaleTree.WaitFor(fadeDuration, TimeScaleTree.ScaleType.General);
    }
}
