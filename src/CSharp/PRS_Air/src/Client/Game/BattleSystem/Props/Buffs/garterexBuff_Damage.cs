using P2p;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_Damage : garterexBuff
{
    public struct CreateDataStruct : ISnapshotCustomData
    {
        public int Damage;

        public void SerializeTo(BytePacket bytePacket)
        {
            Damage = bytePacket.ReadPositiveC1C15();
        }

        public void DeserializeTo(BytePacket bytePacket)
        {
            bytePacket.WritePositiveC1C15(Damage);
        }
    }

    private CreateDataStruct _damageData;

    protected override void OnAwakeBuff()
    {
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
        _damageData = (CreateDataStruct) data;
    }

    protected override bool OnForwardOnce()
    {
        if (_damageData.Damage > 0)
        {
            Owner.ApplyChangeAction(ChangeType.ContinuousHurt, _damageData.Damage, Owner.GetCenterPosition(),
                UnityEngine.Vector2.up);
        }

        return false;
    }

    protected override void OnDestroyBuff()
    {
    }
}
