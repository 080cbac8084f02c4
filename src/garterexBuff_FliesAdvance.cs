/*
 * Counts charges of an advance flies state: it starts at Count (2), loses one each time the owner
 * creates a FliesBig prop, and shows the remaining count on the ult display every tick.
 * OnForwardOnce returns true once the count reaches zero or below, and OnDestroyBuff clears the
 * display.
 */
using P2p;

[ConflictSolution(ConflictSolution.ReplaceExist)]
public class garterexBuff_FliesAdvance : garterexBuff
{
    private const int Count = 2;
    private int m_Count;
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        m_Count = Count;
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            m_Count = m_Count
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        m_Count = ((SyncDataStruct) a).m_Count;
        // Restores the count after a rollback and redraws the ult display from it right away.
        m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(true, m_Count,0);
    }

    protected override bool OnForwardOnce()
    {
        if (m_Count <= 0)
        {
            return true;
        }

        m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(true, m_Count,0);
        return false;
    }

    protected override void OnDestroyBuff()
    {
        m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(false, 0,0);
    }

    public override void OnPropCreated(garterexProp prop)
    {
        if (prop.PropTypeId == (int)PropType.FliesBig)
        {
            // Only FliesBig props spend a charge; other prop types leave the count alone.
            m_Count--;
        }
    }

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public int m_Count;

        public void ReadFrom(BytePacket ms)
        {
            m_Count = ms.ReadInt(0,Count);
        }

        public void WriteTo(BytePacket ms)
        {
            ms.WriteInt(m_Count,0,Count);
        }
    }
}
