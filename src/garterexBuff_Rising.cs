/*
 * Keeps the pawn in a slowed glide while it spends MP on every step. On awake it pauses MP
 * recovery and spawns a wing effect that matches the pawn's skin. Each forward step repeats a
 * sound on a countdown, damps falling and sideways speed, and drains MpCostPerFrame. The step
 * returns true when MP is gone, the held input is released or the pawn is in the Down state.
 * Destroy restores MP recovery and stops the effect.
 */
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Rising : garterexBuff
{
    public int MpCostPerFrame = 33;
    private a3EffectObject _effectObject;
    private garterexPawn _pawn;

    /// <summary>
    /// Counts the steps between sound plays. It starts at 0, so the first step plays the sound.
    /// </summary>
    private float _clock;
    
    private const int InvokeStep = 9;

    protected override void OnAwakeBuff()
    {
        _pawn = (garterexPawn)Owner;

        _pawn.NumericalComp.PauseMpRecovery = true;
        var renderer = _pawn.Presentation.BodyRenderer;
        _effectObject = a3EffectPool.Spawn("Wings", renderer.bounds.center, Quaternion.identity, renderer.transform);

        foreach (var skin in _effectObject.GetComponentsInChildren<garterexSimpleSkin>())
        {
            skin.Set(_pawn.Presentation.CurrentSkinIndex);
        }
    }

    protected override void OnGetCustomData(ISnapshotCustomData snapshotCustomData)
    {
    }

    protected override bool OnForwardOnce()
    {
        // With InvokeStep 9 the sound repeats every 10 steps. One step plays it and sets the clock
        // to 9, nine steps count it down to 0, and the next step plays it again.
        if (_clock <= 0f)
        {
            garterexAudio.Play("Play_DuZi_1",_pawn.gameObject);
            _clock = InvokeStep;
        }
        else
        {
            _clock--;
        }

        var velocity = _pawn.Rigidbody.velocity;
        // Only downward speed is halved, so a rise keeps its speed. For example, a y of -4 becomes
        // -2, but a y of 3 stays 3.
        if (velocity.y < 0)
        {
            velocity.y *= 0.5f;
        }
        velocity.x *= 0.95f;
        _pawn.Rigidbody.velocity = velocity;
        _pawn.AddMp(-MpCostPerFrame);

        if (_pawn.CurrentMp <= 0)
        {
            return true;
        }
        return !_pawn.UsingAction0Stay || _pawn.CurrentStState == garterexPawn.StState.Down;
    }

    /// <summary>
    /// Runs the same sound countdown as OnForwardOnce but leaves velocity and MP alone, so the
    /// clock keeps stepping during a rewind.
    /// </summary>
    public override void Rewind(ISnapshotCustomData snapshotCustomData)
    {
        if (_clock <= 0f)
        {
            garterexAudio.Play("Play_DuZi_1",_pawn.gameObject);
            _clock = InvokeStep;
        }
        else
        {
            _clock--;
        }
    }

    protected override void OnDestroyBuff()
    {
        _pawn.NumericalComp.PauseMpRecovery = false;
        _effectObject.Stop();
    }
}
