/*
 * A homing projectile that, for its first TrackFrame steps, turns its heading a little toward a
 * point half a unit above the owner's rival pawn and accelerates along that heading up to
 * MaxSpeed. It hits each non-owner hittable body at most once, dealing Damage as RealBigHurt and
 * shoving the target along its facing. Snapshots keep position, angle, speed, heading, tracking
 * count and how many bodies were hit. GeneralAfterSimulate returns true after OnCounterEvent, or
 * once the prop leaves the square from -15 to 15. In that case it is clamped back to the edge, and
 * its position is added to the owner's GhostCounter buff if one is present.
 */
using System;
using System.Collections.Generic;
using P2p;
using SpriteTrail;
using UnityEngine;

public class garterexProp_Ghost : garterexProp
{
    public Transform Pawn;
    public Transform Weapon;

    [NonSerialized]
    public int Damage = 1000;

    [NonSerialized]
    public float StabStrength = 5;

    [NonSerialized]
    public float MaxSpeed = 12;

    [NonSerialized]
    public float Acc = 30;

    [NonSerialized]
    public int TrackFrame = 90;

    [NonSerialized]
    public float StartSpeed;

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 Position;
        public float Angle;
        public float Speed;
        public Vector2 Pointer;
        public int TrackFrameCount;
        public int HurtedCount;

        public void ReadFrom(BytePacket bytePacket)
        {
            Position = bytePacket.ReadVector2();
            Angle = bytePacket.ReadFloat();
            Speed = bytePacket.ReadFloat();
            Pointer = bytePacket.ReadVector2();
            TrackFrameCount = bytePacket.ReadInt();
            HurtedCount = bytePacket.ReadInt();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(Position);
            bytePacket.Write(Angle);
            bytePacket.Write(Speed);
            bytePacket.WriteVector2(Pointer);
            bytePacket.Write(TrackFrameCount);
            bytePacket.Write(HurtedCount);
        }
    }

    private Rigidbody2D mRig;
    private float mCurSpeed;
    private int mTrackFrameCount;
    private Vector2 mPointer;
    /// <summary>
    /// Holds each body already hit, in hit order and only appended to, so the count in a snapshot
    /// is enough to rewind it.
    /// </summary>
    private readonly List<IGetChangeAndBuff> HurtedHeroList = new List<IGetChangeAndBuff>();

    private bool mIsInvalid;

    #region 初始化

    private void Awake()
    {
        mRig = GetComponent<Rigidbody2D>();
    }

    protected override void Setup()
    {
        mPointer = transform.right;
        mCurSpeed = StartSpeed;
        mTrackFrameCount = 0;
        garterexAudio.Play("Play_Ghost", gameObject);
    }

    #endregion

    #region 碰撞

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var c = collision;
        OnTriggerEntered2D(c.gameObject.layer, c);
    }

    private void OnTriggerEntered2D(int layer, Collider2D collision)
    {
        if (layer == SRLayers.GetChangeAndBuff)
        {
            var hitTarget = collision.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            // The owner is skipped, and so is any body hit before, so each body takes the damage
            // once.
            if((hitTarget as garterexPawn) == Owner)
            {
                return;
            }
            if (HurtedHeroList.Contains(hitTarget))
            {
                return;
            }

            HurtedHeroList.Add(hitTarget);
            hitTarget.ApplyChange(ChangeType.RealBigHurt, Damage, hitTarget.GetPosition(), transform.position - hitTarget.Transform.position);
            // The target's velocity is replaced, not added to: 5 units per second along the
            // ghost's facing by default.
            hitTarget.Rigidbody.velocity = transform.right * StabStrength;
        }
    }
    #endregion

    #region 实时帧

    public override void GeneralForwardOnce()
    {
        if (mTrackFrameCount < TrackFrame)
        {
            var temp = Owner.RivalPawn.transform.position + Vector3.up * 0.5f - transform.position;
            // The heading moves at most 0.005 per step toward the target direction and is
            // renormalized, so over the default 90 tracking steps it can shift by at most about
            // 0.45 in total; after that it flies straight.
            mPointer = Vector2.MoveTowards(mPointer, ((Vector2)temp).normalized, 0.005f);
            mPointer.Normalize();
            mTrackFrameCount++;
        }

        mCurSpeed += Acc * Time.fixedDeltaTime;
        // The lower bound is the speed itself, so this only caps at MaxSpeed. With Acc 30 and a
        // 0.02 fixed step, speed grows 0.6 per step, reaching 12 from 0 in 20 steps.
        mCurSpeed = Mathf.Clamp(mCurSpeed, mCurSpeed, MaxSpeed);

        mRig.velocity = mPointer * mCurSpeed;
        transform.right = mPointer;
    }

    private void FixedUpdate()
    {
        // Keeps the pawn visual unrotated whatever the ghost's heading, mirrored on x when the
        // owner's FaceLeftOrRight is true.
        var temp = Pawn.transform;
        temp.rotation = Quaternion.identity;
        temp.localScale = Owner.Presentation.FaceLeftOrRight ? new Vector3(-1, 1, 1) : Vector3.one;
    }

    public override void Destroy()
    {
        mRig.simulated = false;
        var ghostParticles = GetComponentsInChildren<ParticleSystem>();
        foreach (var p in ghostParticles)
        {
            p.Stop(true);
        }

        Destroy(gameObject);
    }
    #endregion

    #region 快照
    public override ISnapshotCustomData GetSyncData()
    {
        // Clamping here moves the live object too, so a snapshot never holds a position outside
        // the stage square.
        ClampPosInsideStage();

        return new SyncDataStruct()
        {
            Position = transform.position,
            Angle = transform.eulerAngles.z,
            Speed = mCurSpeed,
            Pointer = mPointer,
            TrackFrameCount = mTrackFrameCount,
            HurtedCount = HurtedHeroList.Count
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        var temp = (SyncDataStruct)customData;
        transform.position = temp.Position;
        transform.eulerAngles = new Vector3(0, 0, temp.Angle);
        mCurSpeed = temp.Speed;
        mPointer = temp.Pointer;
        mTrackFrameCount = temp.TrackFrameCount;
        // The hit list only grows: back to its length at the snapshot.
        if (HurtedHeroList.Count > temp.HurtedCount)
        {
            HurtedHeroList.RemoveRange(temp.HurtedCount, HurtedHeroList.Count - temp.HurtedCount);
        }
    }
    #endregion

    public void OnCounterEvent()
    {
        mIsInvalid = true;
    }

    public override bool GeneralAfterSimulate()
    {
        if (transform.position.y >15 || transform.position.y < -15 || transform.position.x < -15 || transform.position.x > 15)
        {
            ClampPosInsideStage();
            var counter = Owner.GetBuff(BuffType.GhostCounter) as garterexBuff_GhostCounter;
            
            if (counter != null)
            {
                counter.GhostPosList.Add(transform.position);
                UnityEngine.Debug.Log($"buff.GhostPosList.Add(transform.position) {transform.position}");
            }

            mIsInvalid = true;
        }

        return mIsInvalid;
    }

    private void ClampPosInsideStage()
    {
        var pos = transform.position;
        pos.x = Mathf.Clamp(pos.x, -15, 15);
        pos.y = Mathf.Clamp(pos.y, -15, 15);
        transform.position = pos;
    }
}
