/*
 * Blocks input for a pawn owner while the buff lives: ReceiveInput is cleared on awake and set
 * back on destroy, and owners that are not pawns are left untouched.
 */
using UnityEngine;

// 忽略输入
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_IgnoreInput : garterexBuff {
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff() {
        this.m_Pawn = this.Owner as garterexPawn;
        if (this.m_Pawn != null) {
            this.m_Pawn.ReceiveInput = false;
        }
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
    }

    protected override bool OnForwardOnce() {
        return false;
    }

    protected override void OnDestroyBuff() {
        if (this.m_Pawn != null) {
            this.m_Pawn.ReceiveInput = true;
        }
    }
}
