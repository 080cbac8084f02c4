/*
 * Runs a short-lived lightning zone that can track a collider and damages and shocks every
 * change-and-buff body inside its triggers on each physics step. GeneralForwardOnce moves it to
 * Follow's bounds centre and copies Follow's rotation onto the weapon-head hitbox.
 * GeneralAfterSimulate ends it after LifeTimeFrame steps or once Follow is gone, and Destroy stops
 * the particles, turns off physics and removes the object 0.6 s later on the general time scale.
 * Snapshots carry only position.
 */
using System;
using DG.Tweening;
using P2p;
using UnityEngine;

public class garterexProp_Lightning : garterexProp
{
    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 P;

        public void ReadFrom(BytePacket bytePacket)
        {
            P = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(P);
        }
    }

    public bool IsForChild;
    public Collider2D TallHitBox;
    public Collider2D WeaponHeadHitBox;

    public Collider2D Follow;

    [NonSerialized] public int LifeTimeFrame = 48;

    [NonSerialized] public int DamagePerFrame = 26;

    public ParticleSystem Ps;
    private int aliveFrame;
    private Rigidbody2D rigidbody2D;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void DestroyThis()
    {
        Destroy(gameObject);
    }

    protected override void Setup()
    {
    }

    public override void GeneralForwardOnce()
    {
        if (Follow)
        {
            var p = Follow.bounds.center;
            rigidbody2D.position = p;
            WeaponHeadHitBox.transform.rotation = Follow.transform.rotation;
        }
    }

    public override void Destroy()
    {
        Ps.Stop(true);
        // Disabling simulation stops further trigger damage while the particles fade out.
        rigidbody2D.simulated = false;
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 0.6f, DestroyThis);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct {P = transform.position};
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var syncData = (SyncDataStruct) a;
        transform.position = syncData.P;
    }

    public override bool GeneralAfterSimulate()
    {
        // The pre-increment means the 48th call returns true.
        if (++aliveFrame == LifeTimeFrame) return true;

        // Ends immediately if Follow is unset or its object has been destroyed.
        if (!Follow) return true;

        return false;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == SRLayers.GetChangeAndBuff)
        {
            var getChangeAndBuff = other.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            // Example: 26 per step for a child, (int)(26 * 0.6) = 15 otherwise; a same-team target
            // gets half by integer division, 13 or 7.
            var damageFactor = IsForChild ? 1f : 0.6f;
            var damage = (int) (DamagePerFrame * damageFactor);
            if (Owner.Team == getChangeAndBuff.Team)
            {
                damage /= 2;
            }

            // The normal is a unit x vector pointing from the target toward the lightning's side.
            getChangeAndBuff.ApplyChange(ChangeType.ContinuousHurt, damage, getChangeAndBuff.GetPosition(),
                Vector2.right * Mathf.Sign((transform.position - getChangeAndBuff.Transform.position).x));
            // Shock of 0.5 is reapplied on every step the target stays inside.
            getChangeAndBuff.ApplyBuff(BuffType.Shock, 0.5f);

            garterexBuff_FixSpeed.CreateDataStruct data;
            data.m_FixVelocity = Vector2.zero;
        }
    }
}
