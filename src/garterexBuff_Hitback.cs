/*
 * Pushes the owner once: the velocity carried in the create data is written straight onto the
 * owner's rigidbody when that data arrives, and OnForwardOnce never asks to end the buff.
 */
using P2p;
using UnityEngine;

// 后退？
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_Hitback : garterexBuff {
    /// <summary>
    /// Create data holding only the push velocity; ReadFrom and WriteTo must read and write in the
    /// same order for the packet to round-trip.
    /// </summary>
    public struct CreateDataStruct : ISnapshotCustomData {
        public Vector2 Velocity;

        #region ISnapshotCustomData Methods
        public void ReadFrom(BytePacket p) {
            this.Velocity = p.ReadVector2();
        }

        public void WriteTo(BytePacket p) {
            p.WriteVector2(this.Velocity);
        }
        #endregion
    }

    private CreateDataStruct m_HitBackInfo;

    protected override void OnAwakeBuff() {

    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        this.m_HitBackInfo = (CreateDataStruct)customData;
        this.Owner.Rigidbody.velocity = this.m_HitBackInfo.Velocity;
    }

    protected override bool OnForwardOnce() {
        return false;
    }

    protected override void OnDestroyBuff() {
    }
}
