[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_BowAdvance : garterexBuff
{
    private const int _M = 5;

    private int _leftProjectile;

    private garterexBow _ftgBow;

    private garterexPawn _parentPawn;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _ftgBow = _parentPawn.Weapon.GetComponentInChildren<garterexBow>();
        _ftgBow.Advance(true);
        _leftProjectile = _M;
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return base.GetSyncData();
    }

    public override void Rewind(ISnapshotCustomData syncData)
    {
        _parentPawn.NumericalComp.RefreshUltEffectTierAndMargin(true, _leftProjectile, 0);
    }

    protected override bool OnForwardOnce()
    {
        if (_leftProjectile <= 0)
        {
            return true;
        }

        _parentPawn.NumericalComp.RefreshUltEffectTierAndMargin(true, _leftProjectile, 0);
        return false;
    }

    protected override void OnDestroyBuff()
    {
        _ftgBow.Advance(false);
        _parentPawn.NumericalComp.RefreshUltEffectTierAndMargin(false, 0, 0);
    }

    public override void OnPropCreated(garterexProp obj)
    {
        if (obj.PropTypeId == (int) PropType.Arrow)
        {
            _leftProjectile--;
        }
    }
}
