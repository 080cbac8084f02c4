/*
 * Runs a drifting area prop that, for a fixed number of simulation steps, repeatedly damages the
 * owner's rival and/or heals the owner whenever their body is within Radius. Setup applies the
 * start velocity from the create data and plays the intro effects. Each GeneralForwardOnce damps
 * the velocity and runs the enabled attack and heal checks. Every hit is sent through
 * TriggerChange, and GetChange draws the matching chain to the target. GeneralAfterSimulate counts
 * the lifetime down, and Destroy plays the fade-out before removing the object a second later.
 */
using System;
using DG.Tweening;
using P2p;
using UnityEngine;

public class garterexProp_Half : garterexProp {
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
        public Vector2 BodyVelocity;

        public void ReadFrom(BytePacket packet) {
            PropPosition = packet.ReadVector2();
            BodyVelocity = packet.ReadVector2();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteVector2(PropPosition);
            packet.WriteVector2(BodyVelocity);
        }
    }

    public enum CustomChangeType {
        Attack,
        Heal,
        _End
    }

    public struct ChangeDataStruct : ISnapshotCustomData {
        public CustomChangeType ChangeKind;
        public int TargetInstanceId;

        public void ReadFrom(BytePacket packet) {
            // The kind is read within the range 0 to _End, the same bounds WriteTo uses, so both
            // sides stay aligned in the packet.
            ChangeKind = (CustomChangeType)packet.ReadInt(0, (int)CustomChangeType._End);
            TargetInstanceId = packet.ReadInt();
        }

        public void WriteTo(BytePacket packet) {
            packet.WriteInt((int)ChangeKind, 0, (int)CustomChangeType._End);
            packet.Write(TargetInstanceId);
        }
    }

    public bool UseAttack;

    public bool UseHeal;

    /// <summary>
    /// This value is counted down into remainingFrames by GeneralAfterSimulate. Because the field
    /// is NonSerialized, Unity never overwrites the initializer from saved data.
    /// </summary>
    [NonSerialized] public int LifeTimeFrame = 360;

    [NonSerialized] public int Damage = 200;

    [NonSerialized] public int Heal = 150;

    [NonSerialized] public float Radius = 4f;

    /// <summary>
    /// This is the cooldown set after each hit. It applies separately to attack and heal.
    /// </summary>
    private const int HitIntervalFrames = 60;

    public LineRenderer AttackBoundaryEffect;

    public LineRenderer HealBoundaryEffect;

    public ParticleSystem AttackOverEffect;

    public ParticleSystem HealOverEffect;

    public ParticleSystem AttackRadiusEffect;

    public ParticleSystem HealRadiusEffect;

    public HealChain AttackChain;

    public HealChain HealChain;

    private Rigidbody2D body;

    private SpriteRenderer spriteRenderer;

    private Transform animatedPart;

    /// <summary>
    /// This counter is set from LifeTimeFrame in Setup and decremented once per
    /// GeneralAfterSimulate.
    /// </summary>
    private int remainingFrames;

    /// <summary>
    /// This cooldown counts down once per step whenever no attack fires. While the rival stays out
    /// of range it keeps falling below zero, and any value of zero or less counts as ready.
    /// </summary>
    private int attackCooldown;

    private int healCooldown;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // The child is looked up by name and hidden in PlayOverEffects.
        animatedPart = transform.Find("AnimatedPart");
    }

    public void SetSortingOrder(int a) {
        spriteRenderer.sortingOrder = a;
    }

    private void TryAttackRival() {
        var rival = Owner.RivalPawn;
        // A dead rival returns before the cooldown is touched, so the cooldown stays frozen until
        // the rival is alive again.
        if (rival.IsBattleDead) {
            return;
        }

        // Range is measured from the center of the rival's body renderer bounds to the prop's
        // position.
        var inRange = Vector2.Distance(rival.Presentation.BodyRenderer.bounds.center, transform.position) <= Radius;
        // The non-short-circuit & evaluates both operands. Trace: a hit sets the cooldown to 60,
        // the next 60 steps take the else branch down to 0, and the 61st step can hit again, so a
        // rival that stays in range is hit once every 61 steps.
        if (attackCooldown <= 0 & inRange) {
            attackCooldown = HitIntervalFrames;
            ChangeDataStruct change;
            change.ChangeKind = CustomChangeType.Attack;
            change.TargetInstanceId = rival.InstanceId;
            // The change is triggered before the damage is applied. Its only role here is to drive
            // the chain visuals in GetChange.
            TriggerChange(change);
            rival.GetChange(ChangeType.SilentHurt, Damage, rival.Presentation.BodyRenderer.transform.position, Vector2.up);
        }
        else {
            attackCooldown--;
        }
    }

    private void TryHealOwner() {
        var owner = Owner;
        if (owner.IsBattleDead) {
            return;
        }

        // The heal uses the same range test against the owner's body bounds as the attack uses
        // against the rival.
        var inRange = Vector2.Distance(owner.Presentation.BodyRenderer.bounds.center, transform.position) <= Radius;
        if (healCooldown <= 0 & inRange) {
            healCooldown = HitIntervalFrames;
            ChangeDataStruct change;
            change.ChangeKind = CustomChangeType.Heal;
            change.TargetInstanceId = owner.InstanceId;
            TriggerChange(change);
            owner.GetChange(ChangeType.Heal, Heal, Vector2.zero, Vector2.zero);
        }
        else {
            healCooldown--;
        }
    }

    private void PlayOverEffects() {
        if (UseAttack) {
            AttackRadiusEffect.Stop();
            AttackOverEffect.Play();
            // The boundary line's _TintColor alpha fades to 0 over 0.5 s on the General time
            // scale.
            TimeScaleDOTween.DOFade(TimeScaleTree.ScaleType.General, AttackBoundaryEffect.material, "_TintColor", 0f, 0.5f);
        }

        if (UseHeal) {
            HealRadiusEffect.Stop();
            HealOverEffect.Play();
            TimeScaleDOTween.DOFade(TimeScaleTree.ScaleType.General, HealBoundaryEffect.material, "_TintColor", 0f, 0.5f);
        }

        animatedPart.gameObject.SetActive(false);
        // Destruction waits one second so that the over effects and the fade can finish playing.
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 1f, DestroySelf);
    }

    private void DestroySelf() {
        Destroy(gameObject);
    }

    protected override void Setup() {
        var createData = (CreateDataStruct)CreateData;
        body.velocity = createData.StartVelocity;
        remainingFrames = LifeTimeFrame;
        if (UseAttack) {
            AttackOverEffect.Play();
            // From() makes the tween run from zero scale up to the boundary's current scale over
            // 0.3 s.
            TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, AttackBoundaryEffect.transform, Vector3.zero, 0.3f).From();
        }

        if (UseHeal) {
            HealOverEffect.Play();
            TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, HealBoundaryEffect.transform, Vector3.zero, 0.3f).From();
        }
    }

    public override void GeneralForwardOnce() {
        // Velocity decays geometrically; for example, after 10 steps it is 0.925^10, about 0.46 of
        // the start speed.
        body.velocity *= 0.925f;
        if (UseAttack) {
            TryAttackRival();
        }

        if (UseHeal) {
            TryHealOwner();
        }
    }

    /// <summary>
    /// Nothing is destroyed here directly; PlayOverEffects schedules DestroySelf.
    /// </summary>
    public override void Destroy() {
        PlayOverEffects();
    }

    public override ISnapshotCustomData GetSyncData() {
        return new SyncDataStruct {
            PropPosition = transform.position,
            BodyVelocity = body.velocity
        };
    }

    public override void Rewind(ISnapshotCustomData data) {
        var syncData = (SyncDataStruct)data;
        transform.position = syncData.PropPosition;
        body.velocity = syncData.BodyVelocity;
    }

    public override void GetChange(ISnapshotCustomData data) {
        var change = (ChangeDataStruct)data;
        switch (change.ChangeKind) {
            case CustomChangeType.Attack: {
                // The target pawn is found from the instance id that was stored in the change.
                var target = p2pNetEntityManager.GetPawnByCanonicalIndex(change.TargetInstanceId);
                AttackChain.Follow0 = transform;
                AttackChain.Follow1 = target.Presentation.BodyRenderer.transform;
                AttackChain.SetSress(0.6f);
                garterexAudio.Play("Play_HeiBaiLian_Hei", gameObject);
                break;
            }
            case CustomChangeType.Heal: {
                var target = p2pNetEntityManager.GetPawnByCanonicalIndex(change.TargetInstanceId);
                HealChain.Follow0 = transform;
                HealChain.Follow1 = target.Presentation.BodyRenderer.transform;
                HealChain.SetSress(0.6f);
                break;
            }
            // The sentinel kind carries no effect and is ignored.
            case CustomChangeType._End:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public override bool GeneralAfterSimulate() {
        remainingFrames--;
        // The equality test returns true once, on the LifeTimeFrame-th call: with 360, that is the
        // 360th call.
        if (remainingFrames == 0) {
            return true;
        }

        return false;
    }

    private void OnDrawGizmos() {
        // The gizmo shows the Radius used by both range checks in the editor.
        Gizmos.DrawWireSphere(transform.position, Radius);
    }
}
