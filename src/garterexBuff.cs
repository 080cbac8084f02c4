/*
 * Base for frame-stepped effects on an owner that implements IGetChangeAndBuff. SetLifeFrame
 * starts the frame count, AwakeBuff binds the owner, and SetCustomData hands over creation data;
 * each forwards to a subclass hook. ForwardOnce advances one step and reports when the buff is
 * over, and DestroyBuff runs the cleanup hook. Snapshot support comes from GetSyncData and Rewind,
 * which subclasses override.
 */
using System;

public abstract class garterexBuff
{
    private int _lifeTimeFrame;
    /// <summary>
    /// Stays at -1 until SetLifeFrame is called, so a buff stepped without a life frame finishes on
    /// its first ForwardOnce.
    /// </summary>
    private int _leftFrame = -1;
    private int _localFrameWhenBuffCreated;

    public int BuffTypeId { get; set; }

    public ISnapshotCustomData Data { get; private set; }

    protected int LifeTimeFrame
    {
        get { return _lifeTimeFrame; }
    }

    protected int LeftFrame
    {
        get { return _leftFrame; }
    }

    /// <summary>
    /// Frames elapsed since SetLifeFrame, taken from the global game frame rather than from
    /// ForwardOnce calls.
    /// </summary>
    protected int PastFrame
    {
        get
        {
            return
                garterexGame.GetCurrentFrame() -
                _localFrameWhenBuffCreated;
        }
    }

    public int LocalFrameWhenBuffCreated
    {
        get { return _localFrameWhenBuffCreated; }
    }

    protected IGetChangeAndBuff Owner;

    public void SetLifeFrame(int frame)
    {
        _leftFrame = frame;
        _lifeTimeFrame = frame;
        _localFrameWhenBuffCreated =
            garterexGame.GetCurrentFrame();
    }

    public void SetCustomData(ISnapshotCustomData data)
    {
        Data = data;
        OnGetCustomData(data);
    }

    public void AwakeBuff(IGetChangeAndBuff owner)
    {
        Owner = owner;
        OnAwakeBuff();
    }

    /// <summary>
    /// The subclass step runs before the countdown. With SetLifeFrame(3) the third call returns
    /// true even if OnForwardOnce keeps returning false; an earlier true ends the buff sooner.
    /// </summary>
    public bool ForwardOnce()
    {
        var answer = OnForwardOnce();
        _leftFrame--;
        if (_leftFrame <= 0)
        {
            return true;
        }

        return answer;
    }

    public void DestroyBuff()
    {
        OnDestroyBuff();
    }

    public virtual void OnMomentForwardOnce()
    {
    }

    public virtual void DrawGizmos()
    {
    }

    public virtual ISnapshotCustomData GetSyncData()
    {
        return null;
    }

    public virtual void Rewind(ISnapshotCustomData syncData)
    {
    }

    public virtual void OnPropCreated(garterexProp obj)
    {
    }

    protected abstract void OnAwakeBuff();

    protected abstract void OnGetCustomData(ISnapshotCustomData data);

    protected abstract bool OnForwardOnce();

    protected abstract void OnDestroyBuff();

    public enum ConflictSolution
    {
        ReplaceExist, //替换掉旧buff
        DiscardSelf //丢弃新buff
    }
}

/// <summary>
/// Holds the ConflictSolution value declared on a buff class.
/// </summary>
[AttributeUsage(
    AttributeTargets.Class)]
public class ConflictSolutionAttribute : Attribute
{
    private readonly garterexBuff.ConflictSolution _conflictSolution;

    public garterexBuff.ConflictSolution ConflictSolution
    {
        get { return _conflictSolution; }
    }

    public ConflictSolutionAttribute(garterexBuff.ConflictSolution solution)
    {
        _conflictSolution = solution;
    }
}
