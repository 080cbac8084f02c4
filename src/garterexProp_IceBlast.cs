/*
 * Runs an ice projectile that flies from its start velocity and ends either on touching a solid
 * damage target or after travelling TriggerDistance from where it spawned. At that distance it
 * damages the solid colliders in a small circle. Both paths set exploded and disable the collider.
 * GeneralAfterSimulate then reports the prop as done, and Destroy spawns the burst effect and the
 * hit sound. Sync data carries position, z rotation and velocity.
 */
using System;
using P2p;
using UnityEngine;

public class garterexProp_IceBlast : garterexProp {
    public struct CreateDataStruct : ISnapshotCustomData {
        public Vector2 StartVelocity;

        public void ReadFrom(BytePacket packet) {
            StartVelocity = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteVector2(StartVelocity);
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

    [NonSerialized] public int Damage = 1000;

    public ParticleSystem DelayDestroyEffect;

    private Rigidbody2D body;

    private Collider2D hitCollider;

    private Vector2 startPosition;

    private readonly Collider2D[] overlapBuffer = new Collider2D[2];

    private const float TriggerDistance = 5f;

    /// <summary>
    /// This flag is set by either the contact hit or the distance burst. Once it is set, the
    /// distance burst cannot run again.
    /// </summary>
    private bool exploded;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
        hitCollider = GetComponentInChildren<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        var hit = other;
        // Trigger colliders are ignored, so only solid colliders cause a hit.
        if (hit.isTrigger) {
            return;
        }

        var layer = hit.gameObject.layer;
        HandleHit(layer, hit);
    }

    protected override void Setup() {
        var createData = (CreateDataStruct)CreateData;
        body.velocity = createData.StartVelocity;
        // The spawn point is stored as the reference for the distance check in
        // GeneralAfterSimulate.
        startPosition = transform.position;
        a3EffectPool.Spawn("ExplosionIceSmall", startPosition, Quaternion.identity);
    }

    public override void GeneralForwardOnce() { }

    public override void Destroy() {
        if ((bool)DelayDestroyEffect) {
            // The effect is detached so it outlives the prop. Its emission is stopped, and it is
            // destroyed after 0.5 s.
            DelayDestroyEffect.transform.parent = null;
            DelayDestroyEffect.Stop();
            Destroy(DelayDestroyEffect.gameObject, 0.5f);
        }
        Destroy(gameObject);
        // Unity defers Destroy until the end of the frame, so transform.position is still valid
        // here.
        a3EffectPool.Spawn("ExplosionIce", transform.position, Quaternion.identity);
        garterexAudio.Play("Play_DongYu_1_Hit", Owner.gameObject);
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct {
            PropPosition = transform.position,
            AngleZ = transform.eulerAngles.z,
            BodyVelocity = body.velocity
        };
    }

    public override void Rewind(ISnapshotCustomData data) {
        var syncData = (SyncDataStruct)data;
        transform.position = syncData.PropPosition;
        transform.eulerAngles = new Vector3(0f, 0f, syncData.AngleZ);
        body.velocity = syncData.BodyVelocity;
    }

    public override bool GeneralAfterSimulate() {
        // With a TriggerDistance of 5, the burst fires on the first step at which the blast is at
        // least 5 units from startPosition.
        if (!exploded && Vector2.Distance(startPosition, transform.position) >= TriggerDistance) {
            exploded = true;
            var attachedCollider2DList = Physics2D.OverlapCircleAll(transform.position, 1f, 256);
            foreach (var hit in attachedCollider2DList) {
                if (hit.isTrigger) {
                    continue;
                }

                var layer = hit.gameObject.layer;
                HandleHit(layer, hit);
            }

            // Disabling the collider stops any further OnTriggerEnter2D hits after the burst.
            hitCollider.enabled = false;
        }

        return exploded;
    }

    private void HandleHit(int layer, Collider2D hit) {
        if (layer == SRLayers.GetChangeAndBuff) {
            var target = hit.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            // The owner is never damaged by their own blast.
            if (target as garterexPawn == Owner) {
                return;
            }

            var damage = Damage;
            if (target.Team == Owner.Team) {
                // Teammates take half damage, so 1000 becomes 500.
                damage /= 2;
            }

            var targetPosition = target.GetPosition();
            // The vector toOwner points from the target to the owner. The reported hit point lies
            // 20% of the way along it, so for a target 10 units away the hit point is 2 units
            // toward the owner.
            var toOwner = Owner.GetCenter() - targetPosition;
            a3EffectPool.Spawn("ExplosionIceSmall", targetPosition, Quaternion.identity);
            target.ApplyChange(ChangeType.SmallHurt, damage, targetPosition + toOwner * 0.2f, toOwner);
            // A contact hit also ends the blast: the next GeneralAfterSimulate returns true.
            exploded = true;
            hitCollider.enabled = false;
        }
    }
}
