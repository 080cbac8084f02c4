/*
 * Applies a fixed ContinuousHurt change to the owner on every step, with the amount supplied as
 * creation data through SetCustomData.
 */
using P2p;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_Damage : garterexBuff
{
    public struct CreateDataStruct : ISnapshotCustomData
    {
        public int Damage;

        public void ReadFrom(BytePacket bytePacket)
        {
            Damage = bytePacket.ReaduInt32int();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteuInt32int(Damage);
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
        // Zero or negative amounts skip the change, but the buff keeps running until its life
        // frames run out.
        if (_damageData.Damage > 0)
        {
            Owner.ApplyChange(ChangeType.ContinuousHurt, _damageData.Damage, Owner.GetPosition(),
                UnityEngine.Vector2.up);
        }

        return false;
    }

    protected override void OnDestroyBuff()
    {
    }
}
