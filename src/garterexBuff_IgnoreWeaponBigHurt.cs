/*
 * Marker buff whose hooks are all empty; it changes no state itself and OnForwardOnce never asks
 * to end it.
 */
using UnityEngine;
//忽略大伤害
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_IgnoreWeaponBigHurt : garterexBuff {

    protected override void OnAwakeBuff() {
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
    }

    protected override bool OnForwardOnce() {
        return false;
    }

    protected override void OnDestroyBuff() {
    }
}
