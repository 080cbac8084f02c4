using System;
using P2p;
using UnityEngine;

public class garterexProp_Jian : garterexProp {
    public struct CreateDataStruct : ISnapshotCustomData {
        public int boo;

        public void ReadFrom(BytePacket packet) {
            boo = packet.ReadInt(0, 6);
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteInt(boo, 0, 6);
        }
    }

    public struct SyncDataStruct : ISnapshotCustomData {
        public Vector2 xw;
        public float xx;
        public Vector2 bfr;

        public void ReadFrom(BytePacket packet) {
            xw = packet.ReadVector2();
            xx = packet.ReadFloat();
            bfr = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteVector2(xw);
            packet.Write(xx);
            packet.WriteVector2(bfr);
        }
    }

    public enum CustomChangeType {
        OverExplode,
        OverBroken,
        _End
    }

    public struct ChangeDataStruct : ISnapshotCustomData {
        public CustomChangeType bnj;
        public Vector2 xw;
        public Vector2 bnk;

        public void ReadFrom(BytePacket packet) {
            bnj = (CustomChangeType)packet.ReadInt(0, 2);
            xw = packet.ReadVector2();
            bnk = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteInt((int)bnj, 0, 2);
            packet.WriteVector2(xw);
            packet.WriteVector2(bnk);
        }
    }

    public bool BigOrSmall;

    private Rigidbody2D body;

    private bool finished;

    private int index;

    private Phase phase;

    private const float CameOutDuration = 0.6f;

    private float cameOutTimer;

    private int hitCooldown;

    private const int HitCooldownFrames = 6;

    [NonSerialized]
    public int DamageBig = 1500;

    [NonSerialized]
    public int DamageSmall = 750;

    public int Index => index;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
    }

    protected override void Setup() {
        var createData = (CreateDataStruct)CreateData;
        index = createData.boo;
        cameOutTimer = CameOutDuration;
        phase = Phase.CameOut;
    }

    public override void GeneralForwardOnce() {
        if (hitCooldown > 0) {
            hitCooldown--;
        }

        FollowSurroundSlot();
    }

    public override void MomentForwardOnce() {
        FollowSurroundSlot();
    }

    private void FollowSurroundSlot() {
        var buff = (garterexBuff_Jian)Owner.GetBuff(BuffType.Jian);
        if (buff != null) {
            var slot = buff.SurroundHelperChild[index];
            var self = transform;
            switch (phase) {
                case Phase.CameOut:
                    self.position = Vector2.Lerp(buff.SurroundHelperRoot.position, slot.position,
                        1f - 1f * cameOutTimer / CameOutDuration);
                    self.rotation = slot.rotation;
                    cameOutTimer -= TimeScaleTree.GeneralFixedDeltaTime;
                    if (cameOutTimer <= 0f) {
                        phase = Phase.Surround;
                    }

                    return;
                case Phase.Surround:
                    self.position = slot.position;
                    self.rotation = slot.rotation;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public override void GetChange(ISnapshotCustomData data) {
        var change = (ChangeDataStruct)data;
        Debug.Log($"GetChange {change.bnj}");
        switch (change.bnj) {
            case CustomChangeType.OverExplode:
                a3EffectPool.Spawn("ExplosionJian", transform.position, Quaternion.identity);
                break;
            case CustomChangeType.OverBroken:
                a3EffectPool.Spawn("BrokenJian", transform.position, Quaternion.identity);
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.WeaponHeadCollider, 25f, gameObject);
                break;
            case CustomChangeType._End:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void Destroy() {
        body.simulated = false;
        Destroy(gameObject);
    }

    public override ISnapshotCustomData GetSyncData() {
        var syncData = new SyncDataStruct();
        var transform = this.transform;
        syncData.xw = transform.position;
        syncData.xx = transform.eulerAngles.z;
        syncData.bfr = body.velocity;
        return syncData;
    }

    public override void Rewind(ISnapshotCustomData data) {
        var syncData = (SyncDataStruct)data;
        var transform = this.transform;
        transform.position = syncData.xw;
        transform.eulerAngles = new Vector3(0f, 0f, syncData.xx);
        body.velocity = syncData.bfr;
    }

    public override bool GeneralAfterSimulate() {
        if ((garterexBuff_Jian)Owner.GetBuff(BuffType.Jian) == null) {
            return true;
        }

        return finished;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        var hit = other;
        var layer = hit.gameObject.layer;
        HandleHit(layer, hit);
    }

    private void HandleHit(int layer, Collider2D hit) {
        if (hitCooldown > 0) {
            return;
        }

        if (layer == SRLayers.GetChangeAndBuff) {
            var target = hit.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            var damage = BigOrSmall ? DamageBig : DamageSmall;
            if (target as garterexPawn != Owner) {
                target.ApplyChange(ChangeType.SmallHurt, damage, target.GetPosition(), transform.position - target.Transform.position);
                if (BigOrSmall) {
                    TriggerExplode();
                    hitCooldown = HitCooldownFrames;
                }
                else {
                    TriggerExplode();
                    finished = true;
                }
            }
        }
        else if (layer == SRLayers.WeaponHeadCollider) {
            if (BigOrSmall) {
                TriggerBroken();
                hitCooldown = HitCooldownFrames;
            }
            else {
                TriggerBroken();
                finished = true;
            }
        }
    }

    private void TriggerBroken() {
        if (finished) {
            return;
        }

        var change = default(ChangeDataStruct);
        change.bnj = CustomChangeType.OverBroken;
        change.xw = transform.position;
        change.bnk = transform.right;
        TriggerChange(change);
    }

    private void TriggerExplode() {
        if (finished) {
            return;
        }

        var change = default(ChangeDataStruct);
        change.bnj = CustomChangeType.OverExplode;
        change.xw = transform.position;
        change.bnk = transform.right;
        TriggerChange(change);
    }

    private enum Phase {
        CameOut,
        Surround
    }
}
