/*
 * Carries no state or behaviour of its own; GhostPawn checks for its presence to fix the speed at
 * maximum and widen its rays.
 */
using P2p;

[ConflictSolution(ConflictSolution.ReplaceExist)]
public class garterexBuff_GhostPawnAdvance : garterexBuff
{
    protected override void OnAwakeBuff()
    {
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    protected override bool OnForwardOnce()
    {
        return false;
    }

    protected override void OnDestroyBuff()
    {
    }
}
