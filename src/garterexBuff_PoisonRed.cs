/*
 * Red poison: spawns a pooled effect on the owner and sets the pawn's StRecoverStop flag for as
 * long as the buff lives, then clears the flag and stops the effect on destroy; the cast requires
 * a garterexPawn owner.
 */
using UnityEngine;

// 红色中毒
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_PoisonRed : garterexBuff {
    private a3EffectObject m_PoisonEffect;
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff() {
        this.m_PoisonEffect = a3EffectPool.Spawn("PoisonRed", this.Owner.GetPosition(), Quaternion.identity, this.Owner.Transform);
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_Pawn.NumericalComp.StRecoverStop = true;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
    }

    protected override bool OnForwardOnce() {
        return false;
    }

    protected override void OnDestroyBuff() {
        this.m_PoisonEffect.Stop(0);
        this.m_Pawn.NumericalComp.StRecoverStop = false;
    }
}
