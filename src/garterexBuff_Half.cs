/*
 * Alternates a weapon between two states every Interval (150) ticks by toggling m_Switch and
 * passing it to the weapon's garterexHalf component through SetYang each tick; WhiteOrBlack
 * exposes the current side.
 */
using P2p;

[ConflictSolution(ConflictSolution.DiscardSelf)]
public class garterexBuff_Half : garterexBuff
{
    private int m_Count;
    private const int Interval = 150;
    private bool m_Switch;
    private garterexHalf comp;

    public bool WhiteOrBlack
    {
        get { return m_Switch; }
    }


    protected override void OnAwakeBuff()
    {
        var Owner = (garterexPawn) base.Owner;
        comp = Owner.Weapon.GetComponent<garterexHalf>();
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            m_Switch = m_Switch,
            m_Count = m_Count,
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        m_Switch = data.m_Switch;
        m_Count = data.m_Count;
        comp.SetYang(data.m_Switch);
    }

    protected override bool OnForwardOnce()
    {
        // m_Count starts at 0, so the first tick flips m_Switch to true and reloads 150; after
        // that it flips every 150th tick.
        m_Count--;
        if (m_Count <= 0)
        {
            m_Count = Interval;
            m_Switch = !m_Switch;
        }

        comp.SetYang(m_Switch);
        return false;
    }

    protected override void OnDestroyBuff()
    {
    }


    public struct SyncDataStruct : ISnapshotCustomData
    {
        public bool m_Switch;
        public int m_Count;

        public void ReadFrom(BytePacket ms)
        {
            m_Switch = ms.ReadBool();
            // Read in 0..Interval, which holds because the counter is reloaded to Interval as soon
            // as it drops to 0.
            m_Count = ms.ReadInt(0, Interval);
        }

        public void WriteTo(BytePacket ms)
        {
            ms.WriteBool(m_Switch);
            ms.WriteInt(m_Count, 0, Interval);
        }
    }
}
