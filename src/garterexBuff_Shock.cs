/*
 * Freezes its owner while it lasts. On awake it spawns a shock effect on the owner, and for a
 * garterexPawn it blocks input and starts a sound. Every step zeroes body velocity and weapon spin
 * and returns false. Destroy stops the effect at once and gives input back.
 */
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_Shock : garterexBuff
{
    protected a3EffectObject _effectObject;
    private garterexPawn _pawn;
    protected override void OnAwakeBuff()
    {
        _effectObject = a3EffectPool.Spawn("Shock", Owner.GetPosition(), Quaternion.identity, Owner.Transform);
        // The as-cast gives null for an owner that is not a garterexPawn. Such an owner skips the
        // input and sound steps but is still frozen in OnForwardOnce.
        _pawn = Owner as garterexPawn;
        if (_pawn != null)
        {
            _pawn.ReceiveInput = false;
            garterexAudio.Play("Play_LeiHou_1_mabi", _pawn.gameObject);
        }

    }

    protected override void OnGetCustomData(ISnapshotCustomData snapshotCustomData)
    {
    }

    protected override bool OnForwardOnce()
    {
        Owner.Rigidbody.velocity = Vector2.zero;
        Owner.WeaponRigidbody.angularVelocity = 0;
        return false;
    }

    protected override void OnDestroyBuff()
    {
        _effectObject.Stop(0);
        if (_pawn != null)
        {
            _pawn.ReceiveInput = true;
            garterexAudio.Stop("Play_LeiHou_1_mabi", _pawn.gameObject);
        }
    }
}
