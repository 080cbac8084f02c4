using DG.Tweening;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TimeScaleTreeTests
{
    // The time-scale tree as the timescaletree bundle holds it: the tree with its three nodes, and the tween registry.
    static void BuildTree()
    {
        Engine.Reset();
        var go = new GameObject("TimeScaleTree");
        var tree = go.AddComponent<TimeScaleTree>();
        tree.General = new GameObject("General").AddComponent<TimeScaleTreeNode>();
        tree.Moment = new GameObject("Moment").AddComponent<TimeScaleTreeNode>();
        tree.Pause = new GameObject("Pause").AddComponent<TimeScaleTreeNode>();
        go.AddComponent<TimeScaleDOTween>();
    }

    [Fact]
    public void WaitForRunsOnItsNodesScaledTime()
    {
        BuildTree();
        TimeScaleTree.GeneralScale = 0.5f;
        var wait = TimeScaleTree.WaitFor(1f, TimeScaleTree.ScaleType.General);
        var probe = new GameObject("Probe").AddComponent<TimeScaleTreeNode>();
        bool done = false;
        probe.StartCoroutine(Then(wait, () => done = true));
        Engine.RunFrames(110);
        Assert.False(done);
        Engine.RunFrames(20);
        Assert.True(done);
    }

    [Fact]
    public void TweensOfAStoppedNodeHoldStill()
    {
        BuildTree();
        float value = 0f;
        TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.Pause).Append(DOTween.To(() => value, v => value = v, 1f, 1f).SetEase(Ease.Linear));
        Engine.RunFrames(30);
        TimeScaleTree.PauseScale = 0f;
        float held = value;
        Engine.RunFrames(60);
        Assert.InRange(held, 0.4f, 0.6f);
        Assert.Equal(held, value, 3);
        TimeScaleTree.PauseScale = 1f;
        Engine.RunFrames(60);
        Assert.Equal(1f, value, 3);
    }

    static System.Collections.IEnumerator Then(Coroutine wait, System.Action action)
    {
        yield return wait;
        action();
    }
}
