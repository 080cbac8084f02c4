/*
 * Runs a sword prop that orbits its owner in one slot of the owner's Jian buff. It first slides
 * out from the buff's root over CameOutDuration, then stays locked to its slot. Touching a damage
 * target or a weapon head sends an explode or broken change through TriggerChange, and GetChange
 * spawns the matching effect. A small sword finishes after its first hit, while a big one keeps
 * going with a short hit cooldown. The prop ends when it finishes or when the owner no longer has
 * the Jian buff.
 */
using System;
using P2p;
using UnityEngine;

public class garterexProp_Jian : garterexProp {
    public struct CreateDataStruct : ISnapshotCustomData {
        public int SlotIndex;

        public void ReadFrom(BytePacket packet) {
            // The slot index is read within 0 to MAX_JIAN_SIZE, matching WriteTo. It later indexes
            // SurroundHelperChild.
            SlotIndex = packet.ReadInt(0, garterexBuff_Jian.MAX_JIAN_SIZE);
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteInt(SlotIndex, 0, garterexBuff_Jian.MAX_JIAN_SIZE);
        }
    }

    public struct SyncDataStruct : ISnapshotCustomData {
        public Vector2 PropPosition;
        public float AngleZ;
        public Vector2 BodyVelocity;

        public void ReadFrom(BytePacket packet) {
            PropPosition = packet.ReadVector2();
            AngleZ = packet.ReadFloat();
            BodyVelocity = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteVector2(PropPosition);
            packet.Write(AngleZ);
            packet.WriteVector2(BodyVelocity);
        }
    }

    public enum CustomChangeType {
        OverExplode,
        OverBroken,
        _End
    }

    public struct ChangeDataStruct : ISnapshotCustomData {
        public CustomChangeType ChangeKind;
        public Vector2 PropPosition;
        public Vector2 PropRight;

        public void ReadFrom(BytePacket packet) {
            ChangeKind = (CustomChangeType)packet.ReadInt(0, (int)CustomChangeType._End);
            PropPosition = packet.ReadVector2();
            PropRight = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteInt((int)ChangeKind, 0, (int)CustomChangeType._End);
            packet.WriteVector2(PropPosition);
            packet.WriteVector2(PropRight);
        }
    }

    /// <summary>
    /// When true, the sword deals DamageBig and survives hits behind a cooldown. When false, it
    /// deals DamageSmall and finishes on its first hit.
    /// </summary>
    public bool BigOrSmall;

    private Rigidbody2D body;

    /// <summary>
    /// Once set, this flag blocks any further change messages and ends the prop in
    /// GeneralAfterSimulate.
    /// </summary>
    private bool finished;

    private int index;

    private Phase phase;

    private const float CameOutDuration = 0.6f;

    private float cameOutTimer;

    /// <summary>
    /// While this is above zero, HandleHit ignores every collision. It is set to HitCooldownFrames
    /// after a big sword's hit and counts down in GeneralForwardOnce.
    /// </summary>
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
        index = createData.SlotIndex;
        cameOutTimer = CameOutDuration;
        phase = Phase.CameOut;
    }

    public override void GeneralForwardOnce() {
        if (hitCooldown > 0) {
            hitCooldown--;
        }

        FollowSurroundSlot();
    }

    /// <summary>
    /// The slot is followed in moment steps as well, so the sword keeps its place in both kinds of
    /// step; only GeneralForwardOnce advances the hit cooldown.
    /// </summary>
    public override void MomentForwardOnce() {
        FollowSurroundSlot();
    }

    private void FollowSurroundSlot() {
        var buff = (garterexBuff_Jian)Owner.GetBuff(BuffType.Jian);
        // Without the buff the sword is left where it is, and GeneralAfterSimulate ends it.
        if (buff != null) {
            var slot = buff.SurroundHelperChild[index];
            var self = transform;
            switch (phase) {
                case Phase.CameOut:
                    // The lerp fraction is 1 - timer / 0.6: a timer of 0.6 gives 0 (at the root),
                    // 0.3 gives 0.5, and 0 or less gives 1 (at the slot).
                    self.position = Vector2.Lerp(buff.SurroundHelperRoot.position, slot.position,
                        1f - 1f * cameOutTimer / CameOutDuration);
                    self.rotation = slot.rotation;
                    // The timer drops by the general fixed delta. The step that reaches zero still
                    // places the sword using the timer value from before the decrement.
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
        Debug.Log($"GetChange {change.ChangeKind}");
        switch (change.ChangeKind) {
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
        // Turning off physics simulation stops further collisions before the deferred Destroy
        // takes effect.
        body.simulated = false;
        Destroy(gameObject);
    }

    public override ISnapshotCustomData GetSyncData() {
        var syncData = new SyncDataStruct();
        var transform = this.transform;
        syncData.PropPosition = transform.position;
        syncData.AngleZ = transform.eulerAngles.z;
        syncData.BodyVelocity = body.velocity;
        return syncData;
    }

    public override void Rewind(ISnapshotCustomData data) {
        var syncData = (SyncDataStruct)data;
        var transform = this.transform;
        transform.position = syncData.PropPosition;
        transform.eulerAngles = new Vector3(0f, 0f, syncData.AngleZ);
        body.velocity = syncData.BodyVelocity;
    }

    public override bool GeneralAfterSimulate() {
        // If the buff is gone, the sword has no slot to follow and ends at once.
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
        // The cooldown blocks both kinds of hit.
        if (hitCooldown > 0) {
            return;
        }

        if (layer == SRLayers.GetChangeAndBuff) {
            var target = hit.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            var damage = BigOrSmall ? DamageBig : DamageSmall;
            // The owner is skipped; any other target receives the damage.
            if (target as garterexPawn != Owner) {
                // The knockback direction points from the target toward the sword.
                target.ApplyChange(ChangeType.SmallHurt, damage, target.GetPosition(), transform.position - target.Transform.position);
                if (BigOrSmall) {
                    TriggerExplode();
                    hitCooldown = HitCooldownFrames;
                }
                else {
                    TriggerExplode();
                    // finished is set after TriggerExplode, because TriggerExplode returns early
                    // once finished is true. In the reverse order the change would never be sent.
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
        // This guard stops a finished sword from sending a second change.
        if (finished) {
            return;
        }

        var change = default(ChangeDataStruct);
        change.ChangeKind = CustomChangeType.OverBroken;
        change.PropPosition = transform.position;
        change.PropRight = transform.right;
        TriggerChange(change);
    }

    private void TriggerExplode() {
        if (finished) {
            return;
        }

        var change = default(ChangeDataStruct);
        change.ChangeKind = CustomChangeType.OverExplode;
        change.PropPosition = transform.position;
        change.PropRight = transform.right;
        TriggerChange(change);
    }

    private enum Phase {
        CameOut,
        Surround
    }
}
