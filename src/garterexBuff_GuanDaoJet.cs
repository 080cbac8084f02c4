/*
 * Runs the small jet of fire while the weapon spins: fire strength follows the weapon's angular
 * speed and scales the jet effect and an audio parameter every tick, and every second tick the
 * jet's collision tree and, unless GuanDaoAdvance is active, the small burning collider are
 * checked for targets. Hits get the same short Damage and Burning buffs the advance buff gives,
 * and flies props get LifeTimeFrameEqual. MP recovery is paused from awake until destroy.
 */
using EvroVel.Tool;
using P2p;
using UnityEngine;

[ConflictSolution(ConflictSolution.DiscardSelf)]
public class garterexBuff_GuanDaoJet : garterexBuff
{
    private Collider2D[] m_results = new Collider2D[5];
    private const float DisableTime = 1;
    private const int DamagePer = 10;
    private garterexPawn m_Pawn;
    private int m_RayInterval;
    private garterexGuanDao m_Comp;
    /// <summary>
    /// Last computed strength in 0..1, synced so a rollback restores the effect and audio without
    /// waiting a tick.
    /// </summary>
    private float FireStrength01;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        m_Pawn.NumericalComp.PauseMpRecovery = true;
        garterexAudio.Play(garterexAudio.Play_YanChou_1, m_Pawn.gameObject);
        garterexAudio.Play(garterexAudio.Play_YanChou_HuiWu, m_Pawn.gameObject);
        m_Comp = m_Pawn.Weapon.GetComponent<garterexGuanDao>();
        m_Comp.SetFireSmall(true, false);
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            m_FireStrength01 = FireStrength01,
            m_RayInterval = m_RayInterval
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var sync_data = (SyncDataStruct) a;
        FireStrength01 = sync_data.m_FireStrength01;
        m_RayInterval = sync_data.m_RayInterval;
        m_Comp.ScaleJetLifeTimeAndRate(FireStrength01);
        garterexAudio.SetRTPC(garterexAudio.YanChouFireStrength, FireStrength01, m_Pawn.gameObject);
    }

    protected override bool OnForwardOnce()
    {
        // Only the spin's magnitude counts, so either direction gives the same strength; the
        // mapped value is clamped to 0..1.
        var speed = Mathf.Abs(m_Pawn.Weapon.Rigidbody.angularVelocity);
        FireStrength01 = EvroVel.Tool.Utility.Mapping(speed, 0, 720, 0, 1);
        FireStrength01 = Mathf.Clamp01(FireStrength01);
        m_Comp.ScaleJetLifeTimeAndRate(FireStrength01);
        garterexAudio.SetRTPC(garterexAudio.YanChouFireStrength, FireStrength01, m_Pawn.gameObject);
        // Counts 0, 1 and fires the checks when it reaches 2, so targets are processed on every
        // other tick; the counter is synced so rollback keeps the same phase.
        m_RayInterval++;
        if (m_RayInterval == 2)
        {
            m_RayInterval = 0;
            var ret = m_Comp.JetCollision.GetCollidersFromTree(16640);
            foreach (var target in ret)
            {
                OnTriggerStay(target);
            }

            // With GuanDaoAdvance present the small collider is skipped, as that buff checks the
            // big collider itself each tick.
            if (!m_Pawn.HasBuff(BuffType.GuanDaoAdvance))
            {
                var filter = new ContactFilter2D();
                filter.SetLayerMask(16640);
                filter.useTriggers = true;
                var num = m_Comp.BurningColliderSmall.OverlapCollider(filter, m_results);
                for (int i = 0; i < num; i++)
                {
                    var target = m_results[i];
                    OnTriggerStay(target);
                }
            }
        }

        return false;
    }

    private void OnTriggerStay(Collider2D other)
    {
        var targetComp = other.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
        if (targetComp != null)
        {
            if (targetComp != Owner)
            {
                var damageData = new garterexBuff_Damage.CreateDataStruct
                {
                    Damage = DamagePer
                };
                targetComp.ApplyBuff(BuffType.Damage, DisableTime, damageData);
                targetComp.ApplyBuff(BuffType.Burning, DisableTime);
            }
        }

        var flies = other.attachedRigidbody.GetComponent<garterexProp_Flies>();
        if (flies)
        {
            flies.LifeTimeFrameEqual();
        }
    }

    protected override void OnDestroyBuff()
    {
        // Restores MP recovery and zeroes the jet scale so nothing stays at the last strength.
        m_Pawn.NumericalComp.PauseMpRecovery = false;
        m_Comp.ScaleJetLifeTimeAndRate(0);
        m_Comp.SetFireSmall(false, false);
    }

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public float m_FireStrength01;
        public int m_RayInterval;

        public void ReadFrom(BytePacket ms)
        {
            m_FireStrength01 = ms.ReadFloat();
            m_RayInterval = ms.ReadInt();
        }

        public void WriteTo(BytePacket ms)
        {
            ms.Write(m_FireStrength01);
            ms.Write(m_RayInterval);
        }
    }
}
