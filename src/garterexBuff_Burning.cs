/*
 * Shows a pooled "Burning" effect parented to the owner for the buff's lifetime and stops it on
 * destroy. Its step never ends the buff early.
 */
using UnityEngine;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_Burning : garterexBuff
{
    private a3EffectObject _effectObject;

    protected override void OnAwakeBuff()
    {
        _effectObject = a3EffectPool.Spawn("Burning", Owner.GetPosition(), Quaternion.identity, Owner.Transform);
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    protected override bool OnForwardOnce()
    {
        return false;
    }

    protected override void OnDestroyBuff()
    {
        _effectObject.Stop();
    }
}
