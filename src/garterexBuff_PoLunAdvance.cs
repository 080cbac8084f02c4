/*
 * Timed boost that counts down from 599 frames, but only on frames where the owner also has the
 * PoLunSpin buff, and ends when the count reaches zero. While this buff is present, PoLunSpin lets
 * its spin ratio rise to 2 instead of 1. The count is shown in the ult UI, synced in snapshots and
 * restored by Rewind.
 */
using P2p;

// 我跟波轮转一会
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_PoLunAdvance : garterexBuff {
    public struct SyncDataStruct : ISnapshotCustomData {
        public int LeftKeepTime;

        #region ISnapshotCustomData Methods
        public void ReadFrom(BytePacket p) {
            // Packed in the range 0 to 599, matching the starting count.
            this.LeftKeepTime = p.ReadInt(0, OwnerLeftKeepTimeMax);
        }

        public void WriteTo(BytePacket p) {
            p.WriteInt(this.LeftKeepTime, 0, OwnerLeftKeepTimeMax);
        }
        #endregion
    }

    private const int OwnerLeftKeepTimeMax = 599;

    private int m_OwnerLeftKeepTime;

    private garterexPawn m_Pawn;

    #region garterexBuff Override Methods

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_OwnerLeftKeepTime = OwnerLeftKeepTimeMax;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {
        // 如果还在，减少，如果没了，还在
        if (this.m_Pawn.HasBuff(BuffType.PoLunSpin)) {
            this.m_OwnerLeftKeepTime--;
        }

        // The UI is not refreshed on the ending step; OnDestroyBuff clears it instead.
        if (this.m_OwnerLeftKeepTime <= 0) {
            return true;
        }

        SetUiData(this.m_OwnerLeftKeepTime);

        return false;
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct {
            LeftKeepTime = this.m_OwnerLeftKeepTime
        };
    }

    public override void Rewind(ISnapshotCustomData customData) {
        SyncDataStruct data = (SyncDataStruct)customData;
        this.m_OwnerLeftKeepTime = data.LeftKeepTime;
        SetUiData(data.LeftKeepTime);
    }

    protected override void OnDestroyBuff() {
        this.m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(false, 0, 0);
    }

    private void SetUiData(int leftFrame) {
        // Example: leftFrame 599 gives sec = 599 / 60 + 1 = 10 and percent = 59 / 60, about 0.98.
        int sec = leftFrame / 60 + 1;
        float percent = 1f * leftFrame % 60f / 60f;
        this.m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(true, sec, percent);
    }

    #endregion
}
