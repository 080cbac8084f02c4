/// <summary>
/// Makes the owning pawn unhittable, unhurtable and kinematic while the buff lasts, and restores
/// all three on destroy. Its step never reports completion, so ForwardOnce ends it only through the
/// life-frame countdown.
/// </summary>
[ConflictSolutionAttribute(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_BornEffect : garterexBuff
{
    private garterexPawn _parentPawn;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _parentPawn.NoHurt = true;
        _parentPawn.NoHit = true;
        _parentPawn.Rigidbody.isKinematic = true;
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
        _parentPawn.NoHit = false;
        _parentPawn.NoHurt = false;
        _parentPawn.Rigidbody.isKinematic = false;
    }
}
