/*
 * A thrown prop with three states. In Go it flies at its launch velocity without gravity, ignoring
 * the owner's weapon grip, and its first qualifying collision deals OutDamage to a hittable body
 * and drops it into Idle, where gravity and free rotation apply and hits hurt by relative speed.
 * OnPauseEvent sends it into Return, a kinematic trigger flying at launch speed back to the
 * owner's weapon collider and dealing BackDamage to bodies it passes; reaching the weapon makes
 * GeneralAfterSimulate return true. Explosion and hit effects go out through TriggerChange and are
 * replayed in GetChange, and snapshots carry position, angle, velocities and state.
 */
using System;
using DG.Tweening;
using P2p;
using UnityEngine;

public class garterexProp_Fuzi : garterexProp
{
    public enum State
    {
        Go,
        Idle,
        Return
    }

    public State CurrentState
    {
        get { return mState; }
    }

    [NonSerialized]
    public int OutDamage = 2000;

    [NonSerialized]
    public int BackDamage = 1500;

    [NonSerialized]
    public string OverEffectName = "ExplosionBrown";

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

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 Position;
        public float Angle;
        public Vector2 Velocity;
        public Vector2 LocalVelocity;
        public State State;

        public void ReadFrom(BytePacket bytePacket)
        {
            Position = bytePacket.ReadVector2();
            Angle = bytePacket.ReadFloat();
            Velocity = bytePacket.ReadVector2();
            LocalVelocity = bytePacket.ReadVector2();
            // The range 0 to 2 covers the three State values.
            State = (State)bytePacket.ReadInt(0, 2);
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(Position);
            bytePacket.Write(Angle);
            bytePacket.WriteVector2(Velocity);
            bytePacket.WriteVector2(LocalVelocity);
            bytePacket.WriteInt((int)State, 0, 2);
        }
    }

    public struct ChangeDataStruct : ISnapshotCustomData
    {
        public CustomChangeType CustomType;
        public int HurtLayer;
        public Vector2 HurtPoint;
        public Vector2 HurtNormal;
        public void ReadFrom(BytePacket bytePacket)
        {
            CustomType = (CustomChangeType)bytePacket.ReadInt(0, (int)CustomChangeType._End);
            HurtLayer = bytePacket.ReadInt();
            HurtPoint = bytePacket.ReadVector2();
            HurtNormal = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteInt((int)CustomType, 0, (int)CustomChangeType._End);
            bytePacket.Write(HurtLayer);
            bytePacket.WriteVector2(HurtPoint);
            bytePacket.WriteVector2(HurtNormal);
        }
    }

    /// <summary>
    /// _End is no real change; it is the upper bound passed when the type is packed and read.
    /// </summary>
    public enum CustomChangeType
    {
        Explosion,
        IdleStateHit,
        _End
    }

    private State mState;
    private Rigidbody2D mRig;
    private Rotate mRotate;
    private SpriteTrail.SpriteTrail mSpriteTrail;
    private SpriteRenderer SubVRender;
    private Collider2D mCachedCollider;
    private MovementProperty mMovementProperty;
    private a3InkSpriterMkIIIRenderer mGhost;
    private float mNormalSpeed;
    private bool mIsInvalid;
    private const float mDelayTimer = 0.1666667f;
    private float mTimer = 999f;

    /// <summary>
    /// Filled by GetContacts on each collision enter; only the first contact is read.
    /// </summary>
    private readonly ContactPoint2D[] mCacheContactPoint = new ContactPoint2D[2];
    public Action OnOver;
    #region 初始化
    private void Awake()
    {
        mRig = GetComponent<Rigidbody2D>();
        mRotate = GetComponentInChildren<Rotate>();
        mSpriteTrail = GetComponentInChildren<SpriteTrail.SpriteTrail>();
        mCachedCollider = GetComponentInChildren<Collider2D>();
        mGhost = GetComponentInChildren<a3InkSpriterMkIIIRenderer>();
        SubVRender = GetComponentInChildren<SpriteRenderer>();
        mMovementProperty = new MovementProperty();
    }

    protected override void Setup()
    {
        CreateDataStruct temp = (CreateDataStruct)CreateData;
        mRig.velocity = temp.Velocity;
        mRig.gravityScale = 0;
        mRig.freezeRotation = true;
        mState = State.Go;

        // Launch speed, reused as the flight speed in Return.
        mNormalSpeed = temp.Velocity.magnitude;

        // Collision with the owner's grip is off while in Go and turned back on in ChangeToIdle.
        Physics2D.IgnoreCollision(mCachedCollider, Owner.Weapon.GripCollider, true);
        mGhost.SetMultiplier(new Color(1, 1, 1, 0.75f));

        // Starting equal to the delay makes the first Update only add time, since the test is
        // strictly greater, so the loop sound first plays on the second Update and then each time
        // more than about 1/6 second has built up.
        mTimer = mDelayTimer;

        mMovementProperty.ReevaluateVelocity(transform.position);
    }

    #endregion

    #region 实时帧

    private void Update()
    {
        if (mState == State.Return || mState == State.Go)
        {
            mRotate.enabled = true;
            mSpriteTrail.AppendSegment();
            // 在Return 和Go 状态 把sfx播放 delaytime
            if (mTimer > mDelayTimer)
            {
                mTimer = 0;
                garterexAudio.Play("Play_DaKui_1", gameObject);
            }
            else
            {
                mTimer += TimeScaleTree.GeneralDeltaTime;
            }
        }

        if (mState == State.Idle)
        {
            mRotate.enabled = false;
            mSpriteTrail.ClearTrail();
            mRotate.transform.localEulerAngles = Vector3.zero;
        }
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
        // With no contact points there is no point or normal to report, so the collision is
        // ignored.
        if (collision.GetContacts(mCacheContactPoint) == 0)
        {
            return;
        }

        Vector2 point = mCacheContactPoint[0].point;
        Vector2 normal = mCacheContactPoint[0].normal;
        var layer = collision.collider.gameObject.layer;
        if (mState == State.Go)
        {
            if (layer == SRLayers.GetChangeAndBuff)
            {
                IGetChangeAndBuff hitTarget = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
                hitTarget.ApplyChange(ChangeType.SmallHurt, OutDamage, point, normal);
            }
            else
            {
                // In Go, touching any collider of the owner's weapon returns early: the prop stays
                // in Go and no hit change is sent. Any other collider, a wall for example, falls
                // through to ChangeToIdle.
                foreach (var c in Owner.Weapon.AllCollider)
                {
                    if (c == collision.collider)
                    {
                        return;
                    }
                }
            }

            ChangeToIdle();

        }
        else if (mState == State.Idle)
        {
            if (layer == SRLayers.GetChangeAndBuff)
            {
                IGetChangeAndBuff hitTarget = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
                // Idle hits hurt only when the value GetPerpendicularSpeed gives for the two last
                // velocities exceeds 10; VelocityToDamage turns that value into the damage.
                var change = garterexPawn.GetPerpendicularSpeed(mMovementProperty.LastVelocity, hitTarget.LastVelocity);

                if (change > 10)
                {
                    var damage = garterexPawn.VelocityToDamage(change, out float factor);
                    hitTarget.ApplyChange(ChangeType.SmallHurt, (int)(damage), point, normal);
                }
            }
        }


        // Every collision that reaches here, in any state, sends an IdleStateHit change so
        // GetChange plays the hit sound and VFX; a Go hit has already sent Explosion from
        // ChangeToIdle.
        ChangeDataStruct nowStruct = new ChangeDataStruct
        {
            CustomType = CustomChangeType.IdleStateHit,
            HurtLayer = collision.collider.gameObject.layer,
            HurtPoint = point,
            HurtNormal = normal
        };

        TriggerChange(nowStruct);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.contacts.Length == 0)
        {
            return;
        }

        var layer = collision.collider.gameObject.layer;
        if (mState == State.Idle)
        {
            if (layer == SRLayers.GetChangeAndBuff)
            {
                IGetChangeAndBuff hitTarget = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
                // While in Idle, each physics step of contact with a hittable body deals a flat 10
                // as ContinuousHurt.
                hitTarget.ApplyChange(ChangeType.ContinuousHurt, 10, collision.contacts[0].point, collision.contacts[0].normal);
            }
        }
    }


    /// <summary>
    /// Stops the prop, hands it to gravity with rotation free, sends the Explosion change, restores
    /// collision with the grip and makes the ghost renderer fully opaque.
    /// </summary>
    private void ChangeToIdle()
    {
        mState = State.Idle;
        mRig.velocity = Vector2.zero;
        mRotate.enabled = false;
        mRotate.transform.localRotation = Quaternion.identity;
        mRig.gravityScale = 1;
        mRig.freezeRotation = false;
        ChangeDataStruct nowStruct = new ChangeDataStruct
        {
            CustomType = CustomChangeType.Explosion
        };
        TriggerChange(nowStruct);

        Physics2D.IgnoreCollision(mCachedCollider, Owner.Weapon.GripCollider, false);
        mGhost.SetMultiplier(new Color(1, 1, 1, 1f));
    }

    public override void GeneralForwardOnce()
    {
        GeneralFixedUpdate();
    }
    
    public override void MomentForwardOnce()
    {
        GeneralFixedUpdate();
    }

    /// <summary>
    /// Runs for both General and Moment forward steps. Only Return moves the prop by hand, at
    /// mNormalSpeed per second of fixed time; the squared threshold 1/100 means arrival within 0.1
    /// units. For example, a launch speed of 20 with a 0.02 step covers 0.4 units per step.
    /// </summary>
    private void GeneralFixedUpdate()
    {
        if (mState == State.Return)
        {
            var target = Owner.Weapon.WeaponCollider.transform.position;
            transform.position = Vector3.MoveTowards(transform.position, target,
                mNormalSpeed * TimeScaleTree.GeneralFixedDeltaTime);

            //判断接触
            var sqrDistance = (target - transform.position).sqrMagnitude;
            if (sqrDistance < 1.0f / 100)
            {
                mIsInvalid = true;  
            }
        }
        // Recorded every step in every state, so LastVelocity is current for Idle hit damage, hit
        // effects and snapshots.
        mMovementProperty.RecaptureVelocity(transform.position);
    }

    #endregion

    #region 摧毁时

    public override void Destroy()
    {
        mSpriteTrail.ClearTrail();
        a3EffectPool.Spawn(OverEffectName, mCachedCollider.bounds.center, Quaternion.identity);
        // Unity destroys the object at the end of the frame, so the collider is disabled first to
        // stop further contacts before then.
        mCachedCollider.enabled = false;
        Destroy(this.gameObject);

        // Subscribers are told after the destroy has been requested.
        OnOver?.Invoke();
    }
    #endregion

    #region 快照
    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct()
        {
            Position = transform.position,
            Angle = transform.eulerAngles.z,
            Velocity = mRig.velocity,
            LocalVelocity = mMovementProperty.LastVelocity,
            State = mState
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        SyncDataStruct temp = (SyncDataStruct)customData;
        transform.position = temp.Position;
        transform.eulerAngles = new Vector3(0, 0, temp.Angle);
        mRig.velocity = temp.Velocity;
        // Restores the velocity that GetSyncData took from LastVelocity, paired with the restored
        // position.
        mMovementProperty.RecordVelocity(temp.LocalVelocity, transform.position);
        mState = temp.State;
    }

    public override void GetChange(ISnapshotCustomData customData)
    {
        var temp = (ChangeDataStruct)customData;
        switch (temp.CustomType)
        {
            case CustomChangeType.Explosion:
                a3EffectPool.Spawn(OverEffectName, mCachedCollider.bounds.center, Quaternion.identity);
                break;
            case CustomChangeType.IdleStateHit:
                {
                    garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, temp.HurtLayer,
                        mMovementProperty.LastVelocityMagnitude, gameObject);
                    garterexWeapon.ShowWeaponHitVFX(SRLayers.WeaponHeadCollider, temp.HurtLayer,
                        mMovementProperty.LastVelocityMagnitude, temp.HurtPoint, temp.HurtNormal);


                }
                break;
            case CustomChangeType._End:
                break;
            default:
                // Reached only by a value outside the enum.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override bool GeneralAfterSimulate()
    {
        return mIsInvalid;
    }

    #endregion

    #region PauseEvent

    public void OnPauseEvent()
    {
        // A prop still in Go first runs ChangeToIdle, sending its Explosion change and re-enabling
        // grip collision. Then every state enters Return as a kinematic trigger with motion
        // cleared, the ghost back at 0.75 alpha and the sound timer reset as in Setup.
        if (mState == State.Go)
        {
            ChangeToIdle();
        }
        mGhost.SetMultiplier(new Color(1, 1, 1, 0.75f));
        mState = State.Return;
        mRig.isKinematic = true;
        mCachedCollider.isTrigger = true;
        mRig.velocity = Vector2.zero;
        mRig.angularVelocity = 0;
        mRotate.enabled = true;

        mTimer = mDelayTimer;
    }
    #endregion


    #region 触发函数
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (mState == State.Return)
        {
            var layer = collision.gameObject.layer;
            if (layer == SRLayers.GetChangeAndBuff)
            {
                IGetChangeAndBuff hitTarget = collision.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
                // Teammates take half, so the default 1500 becomes 750. The normal points from the
                // target toward the prop, and each hit sends an Explosion change while the prop
                // stays in Return, so several bodies can be hit on the way back.
                float factor = hitTarget.Team == Owner.Team ? 0.5f : 1;
                int damage = (int)(BackDamage * factor);
                hitTarget.ApplyChange(ChangeType.SmallHurt, damage, hitTarget.GetPosition(), transform.position - hitTarget.Transform.position);

                ChangeDataStruct nowStruct = new ChangeDataStruct
                {
                    CustomType = CustomChangeType.Explosion
                };
                TriggerChange(nowStruct);
            }
        }
    }
    #endregion
}
