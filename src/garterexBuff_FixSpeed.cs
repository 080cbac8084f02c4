/*
 * Pins the owner's velocity to the value carried in its create data and stops the weapon spinning,
 * reapplying both every tick.
 */
using P2p;
using UnityEngine;

[ConflictSolution(ConflictSolution.ReplaceExist)]
public class garterexBuff_FixSpeed : garterexBuff
{
    private CreateDataStruct m_Data;
    protected override void OnAwakeBuff()
    {
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
        m_Data = (CreateDataStruct) a;
        // Applies the velocity at once rather than waiting for the first tick.
        OnForwardOnce();
    }

    protected override bool OnForwardOnce()
    {
        Owner.Rigidbody.velocity = m_Data.m_FixVelocity;
        Owner.WeaponRigidbody.angularVelocity = 0;
        // Always returns false, so this buff never reports itself done.
        return false;
    }

    protected override void OnDestroyBuff()
    {
    }

    public struct CreateDataStruct : ISnapshotCustomData
    {
        public Vector2 m_FixVelocity;

        public void ReadFrom(BytePacket ms)
        {
            m_FixVelocity = ms.ReadVector2();
        }

        public void WriteTo(BytePacket ms)
        {
            ms.WriteVector2(m_FixVelocity);
        }
    }
}
