/*
 * Horned charge. Awake launches the pawn at 10 horizontally and 2 upward toward the opposing
 * team's active pawn, or along the weapon's facing when there is none, and it spawns the horn
 * effects. While no pawn has been caught, each forward step casts three short rays ahead. Each
 * enemy hit takes 800 SmallHurt and a Hitback buff, the kicker stops, and the 0.4 s deadline
 * restarts. The buff ends at that deadline or when the kicker is knocked down. The caught pawn's
 * id is the only synced state, and Rewind replays the hit effect when that id changes.
 */
using P2p;
using System.Collections.Generic;
using UnityEngine;

// 金锄角
[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Kick : garterexBuff {
    public struct SyncDataStruct : ISnapshotCustomData {
        public int Target; //被击中目标

        #region ISnapshotCustomData Methods
        public void ReadFrom(BytePacket p) {
            this.Target = p.ReadInt();
        }

        public void WriteTo(BytePacket p) {
            p.Write(this.Target);
        }
        #endregion
    }

    /// <summary>
    /// Seconds of general time the charge lasts after awake, and again after each hit.
    /// </summary>
    private const float BackToInitTime = 0.4f;

    private readonly List<Vector2> m_TempKickIssuePoints = new List<Vector2>();

    private float m_BackToInitStepTime;

    private a3EffectObject m_MagicJiao;
    private a3EffectObject m_SmallJiao;

    private garterexPawn m_Pawn;

    private const float MaxKickSpeed = 10;
    private const float YVelocity = 2;

    private bool m_FaceLeft;

    private const int MinPlayerHurt = 800;
    private const float CheckLineLength = 1;
    private const float CheckLineLength2 = 0.8f;

    // -1 means no target now
    private int m_TargetPlayerId;

    #region garterexBuff Override Methods
    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);

        float xVeloc = MaxKickSpeed;
        Vector3 velocity = this.m_Pawn.Rigidbody.velocity;
        velocity.y = YVelocity;

        // Looks up the active pawn of the team given by the negated LeftOrRight; only the sign of
        // the x offset to that pawn decides the facing.
        var otherPawn = p2pNetEntityManager.GetActivePawnByTeam(!this.m_Pawn.LeftOrRight);
        if (otherPawn) {
            float dirX = Mathf.Sign((otherPawn.GetCenter() - this.m_Pawn.GetCenter()).x);
            m_FaceLeft = dirX < 0;
        } else {
            m_FaceLeft = this.m_Pawn.Weapon.FaceLeftOrRight;
        }

        velocity.x = xVeloc * (m_FaceLeft ? -1 : 1);

        this.m_Pawn.Rigidbody.velocity = velocity;

        // 表现
        var self = this.m_Pawn.transform;
        var position = (Vector2)self.position;
        var rotation = Quaternion.Euler(0, m_FaceLeft ? 180 : 0, 0);
        this.m_MagicJiao = a3EffectPool.Spawn("KickJiao", position, rotation, self);
        this.m_SmallJiao = a3EffectPool.Spawn("KickQi", position, rotation, self);

        this.m_BackToInitStepTime = TimeScaleTree.GeneralTimeSinceLoad + BackToInitTime;

        this.m_TargetPlayerId = -1;

        garterexAudio.Play("Play_Jiao_0", this.m_Pawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {
        // 被击飞了
        if (this.m_Pawn.CurrentStState == garterexPawn.StState.Down) { return true; }

        if (this.m_TargetPlayerId == -1) {
            this.CheckKickTarget();
        }

        if (TimeScaleTree.GeneralTimeSinceLoad > this.m_BackToInitStepTime) {
            return true;
        }

        return false;
    }

    private void CheckKickTarget() {
        this.m_TempKickIssuePoints.Clear();
        // Rays start at the pawn's centre (0.5 above its position) and at 0.4 above and below it,
        // each 1 unit long in the facing direction.
        Vector2 centerPos = (Vector2)this.m_Pawn.transform.position + Vector2.up * 0.5f;
        this.m_TempKickIssuePoints.Add(centerPos);
        this.m_TempKickIssuePoints.Add(centerPos + Vector2.up * 0.4f);
        this.m_TempKickIssuePoints.Add(centerPos - Vector2.up * 0.4f);

        var rbs = EvroVel.Tool.Utility.GetRayCastHitRbs(this.m_TempKickIssuePoints, this.m_FaceLeft ? Vector2.left : Vector2.right, CheckLineLength, 256, 1f);
        foreach (var rb in rbs) {
            var otherIcg = rb.GetComponent<IGetChangeAndBuff>();
            // Skips rigidbodies without IGetChangeAndBuff and those on the kicker's own team;
            // every enemy found in this scan is hit.
            if (otherIcg != null && otherIcg.Team != this.m_Pawn.Team) {
                // 掐住被击中的人 然后计算伤害
                Vector2 otherPosition = otherIcg.GetPosition();
                Vector2 direction = this.m_Pawn.GetCenter() - otherPosition;
                // The hit point lies 10% of the way from the target toward the kicker, and the
                // direction points at the kicker.
                otherIcg.ApplyChange(ChangeType.SmallHurt, MinPlayerHurt, otherPosition + direction * 0.1f, direction);

                // Reads the kicker's horizontal speed before it is zeroed below.
                var hitback = new garterexBuff_Hitback.CreateDataStruct {Velocity = (this.m_FaceLeft ? Vector2.left : Vector2.right) * Mathf.Abs(this.m_Pawn.Rigidbody.velocity.x)};
                otherIcg.ApplyBuff(BuffType.Hitback, 0.5f, hitback);

                this.m_Pawn.Rigidbody.velocity = Vector2.zero;

                this.m_BackToInitStepTime = TimeScaleTree.GeneralTimeSinceLoad + BackToInitTime;

                garterexPawn other = otherIcg as garterexPawn;
                // Only a garterexPawn target stops further scans; any other target leaves the id
                // at -1, so scanning goes on.
                if (other != null) {
                    this.m_TargetPlayerId = other.InstanceId;
                    a3EffectPool.Spawn("ExplosionJiao", other.GetCenter(), Quaternion.identity, other.Transform);
                }
                this.m_SmallJiao.Stop(0);
            }
        }
    }

    protected override void OnDestroyBuff() {
        this.m_MagicJiao.Stop(0);
        this.m_SmallJiao.Stop(0);
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct { Target = this.m_TargetPlayerId };
    }

    public override void Rewind(ISnapshotCustomData customData) {
        SyncDataStruct data = (SyncDataStruct)customData;
        if (this.m_TargetPlayerId != data.Target) {
            this.m_TargetPlayerId = data.Target;
            // A rewind back to -1 only records the id; nothing is spawned or stopped.
            if (this.m_TargetPlayerId == -1) { return; }
            var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(this.m_TargetPlayerId);
            a3EffectPool.Spawn("ExplosionJiao", pawn.GetCenter(), Quaternion.identity, pawn.Transform);
            this.m_SmallJiao.Stop(0);
        }
    }
    #endregion
}
