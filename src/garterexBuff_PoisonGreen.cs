/*
 * Visual poison marker: spawns a pooled effect at the owner's position, parented to the owner, and
 * stops it on destroy; it never asks to end itself.
 */
using UnityEngine;

// 绿色中毒？
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_PoisonGreen : garterexBuff {
    private a3EffectObject m_PoisonEffect;

    protected override void OnAwakeBuff() {
        this.m_PoisonEffect = a3EffectPool.Spawn("PoisonGreen", this.Owner.GetPosition(), Quaternion.identity, this.Owner.Transform);
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
    }

    protected override bool OnForwardOnce() {
        return false;
    }

    protected override void OnDestroyBuff() {
        this.m_PoisonEffect.Stop(0);
    }
}
