/*
 * Charging stage before a stab. On awake it spawns a charging effect, plays a sound, sets the
 * weapon animator's Charge flag and shows an angry face. Each step pins the pawn in place. On
 * destroy it clears the charge state, zeroes motion and spawns a finishing effect. If the pawn is
 * still alive in battle, it then applies Stab1 for 0.9.
 */
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Stab0 : garterexBuff
{
    private a3EffectObject _effectObject;
    private garterexPawn _pawn;

    protected override void OnAwakeBuff()
    {
        _pawn = (garterexPawn)Owner;

        var renderer = _pawn.Presentation.BodyRenderer;
        _effectObject = a3EffectPool.Spawn("WeaponCharging", renderer.bounds.center,Quaternion.identity, _pawn.transform);
        garterexAudio.Play("Play_ZhaoLaoDing_2",_pawn.gameObject);

        _pawn.Weapon.Animator.SetBool("Charge",true);
        _pawn.Presentation.FacePresentation.SetFaceLayer0(a3FacePresentation.PawnFaceTypeLayer0.Angry);
    }

    protected override void OnGetCustomData(ISnapshotCustomData snapshotCustomData)
    {
    }

    protected override bool OnForwardOnce()
    {
        _pawn.Rigidbody.velocity = Vector3.zero;
        return false;
    }

    protected override void OnDestroyBuff()
    {
        _effectObject.Stop(0);

        _pawn.Rigidbody.velocity = Vector3.zero;
        _pawn.WeaponRigidbody.angularVelocity = 0;

        _pawn.Weapon.Animator.SetBool("Charge",false);

        a3EffectPool.Spawn("WeaponChargeOver", _pawn.Presentation.BodyRenderer.bounds.center, Quaternion.identity,
            _pawn.transform);

        // Stab1 is applied only when IsBattleAlive is true, so a pawn that dies while charging
        // does not go on to stab.
        if (_pawn.IsBattleAlive)
        {
            Owner.ApplyBuff(BuffType.Stab1, 0.9f);
        }
    }
}
