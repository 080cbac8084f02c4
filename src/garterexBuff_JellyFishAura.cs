/*
 * Damaging aura around a pawn. On awake it attaches a pooled effect half a unit above the pawn and
 * starts a sound. Every third forward step it gives each rigidbody caught by the effect's particle
 * collision, except the owner, a Damage buff of 10 and a PoisonGreen buff. Each step also pushes
 * the remaining frame count into the pawn's ult UI, and that count is the only state sent in
 * snapshots. Destroying the buff stops the effect and the sound and clears that UI.
 */
using P2p;
using UnityEngine;

// 水母的光环
[ConflictSolution(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_JellyFishAura : garterexBuff {
    /// <summary>
    /// Upper bound for the synced remaining-frame count; the value is packed in the range 0 to this
    /// constant.
    /// </summary>
    private const int SelfKeepLeftTime = 1800;

    public struct SyncDataStruct : ISnapshotCustomData {
        public int LeftKeepTime;

        #region ISnapshotCustomData Methods
        public void ReadFrom(BytePacket p) {
            this.LeftKeepTime = p.ReadInt(0, SelfKeepLeftTime);
        }

        public void WriteTo(BytePacket p) {
            p.WriteInt(this.LeftKeepTime, 0, SelfKeepLeftTime);
        }
        #endregion
    }

    public const float ForwardDeltaTime = 1.0f;
    private const int HurtPerSec = 10;

    private a3EffectObject m_Effect;

    private garterexParticleCollision m_ParticleCollision;
    private garterexPawn m_Pawn;

    // 叠加buff 记录时间
    private int m_KeepBuffTimer;

    #region garterexBuff Override Methods

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_Effect = a3EffectPool.Spawn("JellyFishAura", this.m_Pawn.transform.position + Vector3.up * 0.5f, Quaternion.identity, this.m_Pawn.transform);
        this.m_ParticleCollision = this.m_Effect.GetComponentInChildren<garterexParticleCollision>();
        garterexAudio.Play("Play_ShuiMu_2", this.m_Pawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct { LeftKeepTime = this.LeftFrame };
    }

    /// <summary>
    /// Only the UI is refreshed from the snapshot; no field here is assigned, and later steps drive
    /// the UI from LeftFrame again.
    /// </summary>
    public override void Rewind(ISnapshotCustomData customData) {
        SyncDataStruct data = (SyncDataStruct)customData;
        SetUiData(data.LeftKeepTime);
    }

    protected override bool OnForwardOnce() {
        this.m_KeepBuffTimer++;
        if (this.m_KeepBuffTimer == 3) {
            this.m_KeepBuffTimer = 0;
            foreach (var col in this.m_ParticleCollision.GetCollidersFromTree(256)) {
                var hitTarget = col.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
                if (hitTarget == this.Owner) { continue; }
                garterexBuff_Damage.CreateDataStruct damageData = new garterexBuff_Damage.CreateDataStruct {Damage = HurtPerSec};
                hitTarget.ApplyBuff(BuffType.Damage, ForwardDeltaTime, damageData);
                hitTarget.ApplyBuff(BuffType.PoisonGreen, ForwardDeltaTime, null);
            }
        }
        SetUiData(this.LeftFrame);

        return false;
    }

    private void SetUiData(int leftFrame) {
        // Example: leftFrame 250 gives sec = 250 / 120 + 1 = 3 and percent = (250 % 120) / 120 =
        // 10 / 120, about 0.083.
        int sec = leftFrame / 120 + 1;
        float percent = 1f * leftFrame % 120f / 120f;
        this.m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(true, sec, percent);
    }

    protected override void OnDestroyBuff() {
        this.m_Effect.Stop(0);
        this.m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(false, 0, 0);
        garterexAudio.Stop("Play_ShuiMu_2", this.m_Pawn.gameObject, true);
    }
    #endregion
}
