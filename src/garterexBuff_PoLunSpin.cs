/*
 * Spinning attack for the PoLun weapon. While MP is above zero, action 0 is held and the pawn is
 * not knocked down, each forward step spends 33 MP and raises a spin ratio. Otherwise the ratio
 * falls, and the buff ends when it hits zero. The ratio drives the weapon's Ratio02, an audio
 * parameter and how often the weapon's ability trigger is scanned for hits, and it is the only
 * synced state. MP recovery is paused for the buff's lifetime.
 */
using P2p;
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_PoLunSpin : garterexBuff {
    public struct SyncDataStruct : ISnapshotCustomData {
        public float Ratio;

        #region ISnapshotCustomData Methods
        public void ReadFrom(BytePacket p) {
            this.Ratio = p.ReadFloat();
        }

        public void WriteTo(BytePacket p) {
            p.Write(this.Ratio);
        }
        #endregion
    }

    private const int MpCostPerFrame = 33;
    private garterexPawn m_Pawn;
    private int m_ScanTimer;

    private readonly Collider2D[] m_OverlapResult = new Collider2D[2];
    private const float RatioAddPerSecond = 1.5f;
    private const int ScanCount = 20;
    private const int ScanCount2 = 10;
    private const int HurtValue = 300;
    private garterexPoLun m_PoLun;
    private bool m_SpinningUp;
    private float m_CurPercent;

    #region garterexBuff Override Methods

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_Pawn.NumericalComp.PauseMpRecovery = true;

        garterexAudio.Play("Play_BNPL_1_loop", this.m_Pawn.gameObject);
        this.m_PoLun = this.m_Pawn.Weapon.GetComponent<garterexPoLun>();
        this.m_CurPercent = 0;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {
        this.m_SpinningUp = true;

        if (this.m_Pawn.CurrentMp <= 0) { this.m_SpinningUp = false; }
        if (!this.m_Pawn.UsingAction0Stay || this.m_Pawn.CurrentStState == garterexPawn.StState.Down) { this.m_SpinningUp = false; }

        bool needEnd = false;
        if (this.m_SpinningUp) {
            this.m_Pawn.AddMp(-MpCostPerFrame);
            // The ratio changes by 1.5 per second of fixed time; with a 0.02 s fixed step that is
            // 0.03 per step, so reaching 1 takes 34 steps.
            this.m_CurPercent += RatioAddPerSecond * Time.fixedDeltaTime;
            float maxPercent = this.m_Pawn.HasBuff(BuffType.PoLunAdvance) ? 2 : 1;
            if (this.m_CurPercent >= maxPercent) {
                this.m_CurPercent = maxPercent;
            }
        } else {
            this.m_CurPercent -= RatioAddPerSecond * Time.fixedDeltaTime;
            if (this.m_CurPercent <= 0) {
                this.m_CurPercent = 0;
                needEnd = true;
            }
        }
        this.m_PoLun.Ratio02 = this.m_CurPercent;

        // The buff ends before any scan on the step where the ratio reaches zero.
        if (needEnd) { return true; }
        // Mathf.Lerp clamps the ratio to 0..1, so the scan interval runs from 20 steps at rest to
        // 10 at full spin and stays 10 above 1; a ratio of 0.5 gives 15.
        int scanInterval = (int)Mathf.Lerp(ScanCount, ScanCount2, this.m_CurPercent);
        // 检测伤害
        this.m_ScanTimer++;
        if (this.m_ScanTimer >= scanInterval) {
            this.m_ScanTimer = 0;

            ContactFilter2D filter = new ContactFilter2D();
            filter.SetLayerMask(256);

            // The result array holds two colliders, so each scan hurts at most two of them.
            int count = this.m_PoLun.AbilityTrigger.OverlapCollider(filter, this.m_OverlapResult);
            for (int i = 0; i < count; i++) {
                var col = this.m_OverlapResult[i];
                this.HurtDetectOther(col, HurtValue);
            }
            if (count > 0) {
                this.m_Pawn.Weapon.TriggerVibration?.Invoke(0.15f);
            }
        }

        garterexAudio.SetRTPC("BNPLWeaponRotateSpeed", this.m_CurPercent, this.m_Pawn.gameObject);

        return false;
    }

    private void HurtDetectOther(Collider2D toCheck, int baseValue) {
        var hitTarget = toCheck.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
        // The owner is hurt too, but for half: 300 becomes 150.
        if (hitTarget == this.Owner) {
            baseValue /= 2;
        }

        // The direction runs from the target toward the weapon collider's centre, and the hit
        // point is placed 20% of that vector from the target.
        Vector2 toDir = this.m_Pawn.Weapon.WeaponCollider.bounds.center - hitTarget.Transform.position;
        hitTarget.ApplyChange(ChangeType.SmallHurt, baseValue, hitTarget.GetPosition() + toDir * 0.2f, toDir);
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct { Ratio = this.m_CurPercent };
    }

    public override void Rewind(ISnapshotCustomData customData) {
        SyncDataStruct data = (SyncDataStruct)customData;
        this.m_CurPercent = data.Ratio;
        this.m_PoLun.Ratio02 = this.m_CurPercent;

        garterexAudio.SetRTPC("BNPLWeaponRotateSpeed", this.m_CurPercent, this.m_Pawn.gameObject);
    }

    protected override void OnDestroyBuff() {
        this.m_Pawn.NumericalComp.PauseMpRecovery = false;
        garterexAudio.Stop("Play_BNPL_1_loop", this.m_Pawn.gameObject, false);

        this.m_PoLun.Ratio02 = 0;
    }
    #endregion
}
