/*
 * Runs a networked pawn that bounces around the arena, spins a hinged weapon toward the rival and
 * loses hit points until it ends. Setup reads the spawn velocity from CreateData, applies skin and
 * face, and prepares a reusable hurt effect. Each simulation step GeneralForwardOnce records
 * velocity, turns the pawn toward the rival's head and picks the weapon's spin direction, while
 * collisions bounce it and can step on enemy bodies. ApplyChange and collisions emit
 * ChangeDataStruct records through TriggerChange, and GetChange turns records of those kinds into
 * animations and effects. GetSyncData and Rewind carry position, rotation, velocity and facing,
 * and GeneralAfterSimulate reports GenOver.
 */
using System;
using EvroVel.Tool;
using P2p;
using UnityEngine;

public class garterexProp_LeiHouChildPawn : garterexProp, IGetChangeAndBuff
{
    /// <summary>
    /// Spawn payload, cast back from CreateData in Setup to give the initial velocity.
    /// </summary>
    public struct CreateDataStruct : ISnapshotCustomData
    {
        public Vector2 Velocity;

        public void ReadFrom(BytePacket bytePacket)
        {
            Velocity = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(Velocity);
        }
    }

    /// <summary>
    /// Snapshot state: P position, Rz z rotation in degrees, V velocity, IsLeft facing. ReadFrom
    /// must read in the same order WriteTo writes.
    /// </summary>
    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 P;
        public float Rz;
        public Vector2 V;
        public bool IsLeft;

        public void ReadFrom(BytePacket bytePacket)
        {
            P = bytePacket.ReadVector2();
            Rz = bytePacket.ReadFloat();
            V = bytePacket.ReadVector2();
            IsLeft = bytePacket.ReadBool();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(P);
            bytePacket.Write(Rz);
            bytePacket.WriteVector2(V);
            bytePacket.WriteBool(IsLeft);
        }
    }

    /// <summary>
    /// Change kinds carried by ChangeDataStruct; _End is only the exclusive bound used to pack the
    /// value.
    /// </summary>
    public enum CustomChangeType
    {
        OneShotHurt,
        ContinuousHurt,
        Ground,
        _End
    }

    public struct ChangeDataStruct : ISnapshotCustomData
    {
        public CustomChangeType Type;
        public Vector2 P;
        public Vector2 Normal;

        public void ReadFrom(BytePacket bytePacket)
        {
            // Type is packed as an int bounded by 0 and _End, so a kind added before _End widens
            // the range on both sides of the wire together.
            Type = (CustomChangeType) bytePacket.ReadInt(0, (int) CustomChangeType._End);
            P = bytePacket.ReadVector2();
            Normal = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteInt((int) Type, 0, (int) CustomChangeType._End);
            bytePacket.WriteVector2(P);
            bytePacket.WriteVector2(Normal);
        }
    }

    public Renderer BodyRenderer;
    public Renderer HeadRenderer;
    public garterexProp_LeiHouChildWeapon Weapon;
    public Transform Hands;

    /// <summary>
    /// hp is reset to this in Setup; ApplyChange ends the pawn only once hp goes below zero, so
    /// exactly 0 still survives.
    /// </summary>
    private const int MaxHP = 3000;
    private int hp;

    private a3PawnPresentation presentation;
    private MovementProperty movement;
    private Rigidbody2D rigidbody2D;
    /// <summary>
    /// True when the rival's head is left of this pawn; recomputed every step and restored in
    /// Rewind.
    /// </summary>
    private bool isLeft;

    /// <summary>
    /// Degrees per second written to the weapon's angular velocity every step; GeneralForwardOnce
    /// chooses its sign.
    /// </summary>
    [NonSerialized] public float WeaponSpeed = 630f;

    private void Awake()
    {
        // Awake caches components that Setup, physics callbacks and snapshots all rely on.
        rigidbody2D = GetComponent<Rigidbody2D>();
        presentation = GetComponentInChildren<a3PawnPresentation>();
        movement = new MovementProperty();
    }

    protected override void Setup()
    {
        var setupData = (CreateDataStruct) CreateData;
        rigidbody2D.velocity = setupData.Velocity;
        presentation.ApplySkin(Owner.Data.UseFirstSkin ? 0 : 1);
        presentation.FacePresentation.SetFaceLayer0(a3FacePresentation.PawnFaceTypeLayer0.Angry);
        hp = MaxHP;
        // The hurt effect is parented to the pawn, kept alive and stopped, so
        // GetChangeContinuousHurt can switch it on repeatedly; Destroy clears it.
        EffectObjectForHurt = a3EffectPool.Spawn("HurtEffectLoop", Vector3.zero, Quaternion.identity, transform);
        EffectObjectForHurt.AutoDestroy = false;
        EffectObjectForHurt.ParticleSystem.Stop(true);
        garterexAudio.Play("Play_LeiHou_2", gameObject);
    }

    private a3EffectObject EffectObjectForHurt;
    private float EffectShowUntil;

    private void Update()
    {
        // Hides the looping hurt effect once the 0.2 s window set by the last continuous hit has
        // passed.
        if (EffectObjectForHurt && TimeScaleTree.GeneralTimeSinceLoad > EffectShowUntil)
        {
            EffectObjectForHurt.Switch(false);
        }
    }

    public override void GeneralForwardOnce()
    {
        // Feeds the position to MovementProperty so LastVelocity and LastVelocityMagnitude are
        // available to the collision handler and the interface properties.
        movement.RecaptureVelocity(transform.position);

        var rivalHeadPosition = Owner.RivalPawn.Presentation.HeadRenderer.transform.position;
        var v2 = rivalHeadPosition - transform.position;
        // Example: rival head at x = -3, pawn at x = 1, v2.x = -4, so isLeft is true.
        isLeft = v2.x < 0f;
        presentation.RotatePawn(isLeft, false);

        // Angular velocity is overwritten every step, so the weapon keeps a constant spin: +630
        // when the rival's weapon is left of or level with the pawn, -630 when it is to the right.
        WeaponRigidbody.angularVelocity = WeaponSpeed;
        var v3 = Owner.RivalPawn.Weapon.transform.position - transform.position;
        if (v3.x > 0f)
        {
            WeaponRigidbody.angularVelocity *= -1f;
        }
    }

    /// <summary>
    /// Spawns death effects and sounds, releases the hurt effect, then flags the weapon Over so its
    /// own GeneralAfterSimulate ends it too.
    /// </summary>
    public override void Destroy()
    {
        a3EffectPool.Spawn("ExplosionBlack", transform.position, Quaternion.identity);
        a3EffectPool.Spawn("HurtEffectDie", transform.position, Quaternion.identity);
        garterexAudio.Play("Play_Hit_Big", gameObject);
        garterexAudio.Play("Play_Hit_Blood", gameObject);
        EffectObjectForHurt.Clear();
        Destroy(gameObject);
        if (Weapon)
        {
            Weapon.Over = true;
        }
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            P = transform.position,
            Rz = transform.eulerAngles.z,
            V = rigidbody2D.velocity,
            IsLeft = isLeft,
        };
    }

    /// <summary>
    /// Facing is restored and reapplied to the presentation because RotatePawn is otherwise only
    /// called in GeneralForwardOnce.
    /// </summary>
    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        transform.position = data.P;
        transform.eulerAngles = new Vector3(0f, 0f, data.Rz);
        rigidbody2D.velocity = data.V;
        isLeft = data.IsLeft;
        presentation.RotatePawn(isLeft, false);
    }

    /// <summary>
    /// Set by ApplyChange when hp drops below zero.
    /// </summary>
    private bool GenOver;

    public override bool GeneralAfterSimulate()
    {
        return GenOver;
    }

    /// <summary>
    /// Reused contact buffer; only the first contact is read.
    /// </summary>
    private readonly ContactPoint2D[] contactPoint2Ds = new ContactPoint2D[2];

    private void OnCollisionEnter2D(Collision2D collision)
    {
        var oGameObject = collision.collider.gameObject;
        // Contacts with any layer other than these five are ignored.
        if (!(oGameObject.layer == SRLayers.Ground ||
              oGameObject.layer == SRLayers.WeaponHeadCollider ||
              oGameObject.layer == SRLayers.WeaponGripCollider ||
              oGameObject.layer == SRLayers.GetChangeAndBuff ||
              oGameObject.layer == SRLayers.Prop0)) return;
        Vector2 position, normal;
        if (collision.GetContacts(contactPoint2Ds) > 0)
        {
            position = contactPoint2Ds[0].point;
            normal = contactPoint2Ds[0].normal;
        }
        else
        {
            return;
        }

        var velocityMagnitude = movement.LastVelocityMagnitude;
        // Only impacts faster than 2 units per second react, using the speed captured in
        // GeneralForwardOnce rather than the velocity after contact.
        if (velocityMagnitude > 2f)
        {
            // An angle of 90 or less means the surface normal points up or sideways, so walls and
            // floors bounce the pawn but ceilings do not.
            var angle = Vector2.Angle(Vector2.up, normal);
            if (angle <= 90f)
            {
                // The incoming direction is bent a third toward -normal, reflected, and scaled by
                // the earlier speed. Example: speed 6 moving (0.707, -0.707) onto flat ground
                // gives a blend of (0.471, -0.805) and a bounce of (2.83, 4.83), slightly slower
                // than before.
                var bounceVelocity = (Vector3) (Vector2.Reflect(Vector2.Lerp(movement.LastVelocity.normalized, -normal, 0.33333f),
                    normal) * velocityMagnitude);
                rigidbody2D.velocity = bounceVelocity;
            }

            // Landing on an enemy body at 89 degrees or less sends it a StepDown of size 0
            // pointing up; a same-team body returns early and also skips the Ground event.
            if (oGameObject.layer == SRLayers.GetChangeAndBuff && angle <= 89f)
            {
                IGetChangeAndBuff g = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
                if (Owner.Team == g.Team) return;

                g.ApplyChange(ChangeType.StepDown, 0, position, Vector2.up);
            }

            // Every qualifying impact emits a Ground event at the first contact.
            TriggerChange(new ChangeDataStruct
                {
                    Type = CustomChangeType.Ground,
                    P = position,
                    Normal = normal
                }
            );
        }
    }

    /// <summary>
    /// Places the hurt effect at the hit point facing the normal, shows it, and pushes the hide
    /// time to 0.2 s from now.
    /// </summary>
    private void GetChangeContinuousHurt(Vector2 position, Vector2 normal)
    {
        EffectObjectForHurt.Follow_UsingLocalValue(position, Quaternion.LookRotation(normal), transform);
        EffectObjectForHurt.Switch(true);
        EffectShowUntil = TimeScaleTree.GeneralTimeSinceLoad + 0.2f;
    }

    #region FactInterface

    public Vector2 GetPosition()
    {
        // Hit position that damage sources read, the centre of the body renderer's bounds.
        return BodyRenderer.bounds.center;
    }

    public Transform Transform => transform;
    public Rigidbody2D Rigidbody => rigidbody2D;

    public Rigidbody2D WeaponRigidbody => Weapon.Rigidbody;

    public void ApplyChange(ChangeType c, int size, Vector2 position, Vector2 normal)
    {
        // Size is subtracted for every change type; e.g. hp 5 and size 10 gives -5, sets GenOver
        // and emits no hurt event.
        hp -= size;
        if (hp < 0)
        {
            GenOver = true;
            return;
        }

        // These four kinds map to OneShotHurt; other kinds such as StepDown change only hp.
        if (c == ChangeType.SmallHurt || c == ChangeType.MediumHurt || c == ChangeType.WeaponBigHurt ||
            c == ChangeType.RealBigHurt)
        {
            TriggerChange(new ChangeDataStruct
                {
                    Type = CustomChangeType.OneShotHurt,
                    P = position,
                    Normal = normal
                }
            );
        }
        else if (c == ChangeType.ContinuousHurt)
        {
            TriggerChange(new ChangeDataStruct
            {
                Type = CustomChangeType.ContinuousHurt,
                P = position,
                Normal = normal
            });
        }
    }

    public void ApplyBuff(BuffType b, float amount, ISnapshotCustomData config = null)
    {
    }

    public void OnBuffChanged(int size)
    {
    }

    public garterexPlayer.TeamType Team => Owner.Team;

    public Vector2 LastVelocity => movement.LastVelocity;

    public float LastVelocityMagnitude => movement.LastVelocityMagnitude;

    #endregion

    /// <summary>
    /// Turns a ChangeDataStruct into visuals: one-shot hits play a head bounce and a small effect,
    /// continuous hits show the looping effect, ground hits spawn a ground effect and a bounce.
    /// </summary>
    public override void GetChange(ISnapshotCustomData bytePacket)
    {
        var customChangeData = (ChangeDataStruct) bytePacket;
        switch (customChangeData.Type)
        {
            case CustomChangeType.OneShotHurt:
                presentation.Animator.SetTrigger("QBounceHead");
                a3EffectPool.Spawn("HurtEffectOneShotSmall", customChangeData.P,
                    Quaternion.LookRotation(customChangeData.Normal), transform);
                break;
            case CustomChangeType.ContinuousHurt:
                GetChangeContinuousHurt(customChangeData.P, customChangeData.Normal);
                break;
            case CustomChangeType.Ground:
                a3EffectPool.Spawn("GetGround", customChangeData.P, Quaternion.LookRotation(customChangeData.Normal));
                presentation.Animator.SetTrigger("QBounce");
                break;
            // Values outside the enum throw; _End returns without any effect.
            default:
                throw new ArgumentOutOfRangeException();
            case CustomChangeType._End:
                return;
        }
    }
}
