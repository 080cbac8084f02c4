/*
 * Empowers the owner's bow for five shots. It turns on the bow's advanced visuals, counts Arrow
 * props created while it is active, and ends when the count reaches zero. Each step refreshes the
 * ult effect display with the remaining count, and the count is snapshotted and restored on
 * Rewind.
 */
using P2p;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_BowAdvance : garterexBuff
{
    private const int _maxProjectile = 5;

    private int _leftProjectile;

    private garterexBow _ftgBow;

    private garterexPawn _parentPawn;

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public int LeftProjectile;

        public void ReadFrom(BytePacket bytePacket)
        {
            // Packed as an int bounded to 0.._maxProjectile.
            LeftProjectile = bytePacket.ReadInt(0, _maxProjectile);
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteInt(LeftProjectile, 0, _maxProjectile);
        }
    }

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _ftgBow = _parentPawn.Weapon.GetComponentInChildren<garterexBow>();
        _ftgBow.Advance(true);
        _leftProjectile = _maxProjectile;
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            LeftProjectile = _leftProjectile
        };
    }

    public override void Rewind(ISnapshotCustomData syncData)
    {
        _leftProjectile = ((SyncDataStruct) syncData).LeftProjectile;
        _parentPawn.NumericalComp.RefreshUltEffectTierAndMargin(true, _leftProjectile, 0);
    }

    protected override bool OnForwardOnce()
    {
        // This is checked before refreshing, so after the fifth Arrow the buff ends on the next
        // step.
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
        // Only PropType.Arrow counts. The garterexBuff_Bow fan creates one Arrow and four
        // ArrowSmall, so one empowered volley costs one charge.
        if (obj.PropTypeId == (int) PropType.Arrow)
        {
            _leftProjectile--;
        }
    }
}
