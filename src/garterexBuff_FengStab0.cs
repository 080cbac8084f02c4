/*
 * Charges a stab while the owner holds the action. It pauses MP recovery and starts a charging
 * effect, the weapon's Charge animation, an angry face and a sound. After 48 frames a
 * charge-complete effect appears once. From frame 10 on, releasing the action or being knocked
 * down ends the buff. On destroy the effects are undone, and if the pawn is still alive a
 * FengStab1 buff is applied with a value derived from how long the charge lasted.
 */
using EvroVel.Tool;
using UnityEngine;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_FengStab0 : garterexBuff
{
    private a3EffectObject _weaponCharging;

    private garterexPawn _parentPawn;

    /// <summary>
    /// A PastFrame of 48 marks a full charge.
    /// </summary>
    private const int _maxFrame = 24 * 2;

    /// <summary>
    /// Number of frames before the charge can be released.
    /// </summary>
    private const int _minCancelFrame = 10;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _parentPawn.NumericalComp.PauseMpRecovery = true;

        _weaponCharging = a3EffectPool.Spawn(
            "WeaponCharging",
            _parentPawn.Presentation.BodyRenderer.bounds.center,
            Quaternion.identity,
            _parentPawn.transform);

        _parentPawn.Weapon.Animator.SetBool("Charge", true);
        _parentPawn.Presentation.FacePresentation.SetFaceLayer0(
            a3FacePresentation.PawnFaceTypeLayer0.Angry, -1f);
        garterexAudio.Play("Play_FengZhaoLaoDing_0", _parentPawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    protected override bool OnForwardOnce()
    {
        // The equality test fires the effect once, on the frame the full charge is reached.
        if (PastFrame == _maxFrame)
        {
            a3EffectPool.Spawn(
                "WeaponChargeOver",
                _parentPawn.Presentation.BodyRenderer.bounds.center,
                Quaternion.identity,
                _parentPawn.transform);
        }

        if (PastFrame >= _minCancelFrame)
        {
            if (!_parentPawn.UsingAction0Stay ||
                _parentPawn.CurrentStState == garterexPawn.StState.Down
            )
            {
                return true;
            }
        }

        return false;
    }


    public override void Rewind(ISnapshotCustomData syncData)
    {
        // Rewinding to exactly the full-charge frame spawns the effect again, so replayed play
        // still shows it.
        if (PastFrame == _maxFrame)
        {
            a3EffectPool.Spawn(
                "WeaponChargeOver",
                _parentPawn.Presentation.BodyRenderer.bounds.center,
                Quaternion.identity,
                _parentPawn.transform);
        }
    }

    protected override void OnDestroyBuff()
    {
        _parentPawn.NumericalComp.PauseMpRecovery = false;
        _weaponCharging.Stop();
        _parentPawn.Weapon.Animator.SetBool("Charge", false);
        if (_parentPawn.IsBattleAlive)
        {
            float min = 0.5f;
            // PastFrame and the 0.._maxFrame range are passed with the output range 0..min to
            // produce the value given to FengStab1.
            float f = Utility.Lerp(PastFrame, 0, _maxFrame, 0, min);
            Debug.Log(_parentPawn.IsBattleAlive);
            // Skipped when the pawn has died, so no follow-up stab starts.
            Owner.ApplyBuff(BuffType.FengStab1, f);
        }

        garterexAudio.Stop("Play_FengZhaoLaoDing_0", _parentPawn.gameObject, false);
    }
}
