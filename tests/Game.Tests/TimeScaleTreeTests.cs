using DG.Tweening;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TimeScaleTreeTests
{
    [Fact]
    public void WaitsAndTweensRunOnTheirNodesScaledTime()
    {
        // The tree as the game loads it from the timescaletree bundle, at the menu (which keeps General and Moment at
        // 1): a wait and a tween of 1 s on Pause run at half speed, hold while the node is stopped, then finish.
        TestGame.Boot();
        Engine.RunFrames(400);
        TimeScaleTree.PauseScale = 0.5f;
        bool done = false;
        TimeScaleTree.Instance.StartCoroutine(Then(TimeScaleTree.WaitFor(1f, TimeScaleTree.ScaleType.Pause), () => done = true));
        float value = 0f;
        TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.Pause).Append(DOTween.To(() => value, v => value = v, 1f, 1f).SetEase(Ease.Linear));
        // 60 frames at scale 0.5 should leave the tween near halfway, which the range 0.4 to 0.6
        // checks.
        Engine.RunFrames(60);
        TimeScaleTree.PauseScale = 0f;
        float held = value;
        // With the node at scale 0, neither the tween nor the wait may advance.
        Engine.RunFrames(60);
        Assert.InRange(held, 0.4f, 0.6f);
        Assert.Equal(held, value, 3);
        Assert.False(done);
        TimeScaleTree.PauseScale = 1f;
        Engine.RunFrames(40);
        Assert.True(done);
        Assert.Equal(1f, value, 3);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    static System.Collections.IEnumerator Then(Coroutine wait, System.Action action)
    {
        yield return wait;
        action();
    }
}
