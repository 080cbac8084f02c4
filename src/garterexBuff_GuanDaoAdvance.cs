/*
 * Keeps the weapon's big fire burning: each tick it collects up to five colliders overlapping the
 * weapon's big burning collider, triggers included, and gives each non-owner target a short Damage
 * and Burning buff while calling LifeTimeFrameEqual on flies props. The remaining LeftFrame is
 * shown as fuel on the ult display and is the value synced for rollback, so Rewind only needs to
 * redraw the display.
 */
using EvroVel.Tool;
using P2p;
using UnityEngine;

[ConflictSolution(ConflictSolution.ReplaceExist)]
public class garterexBuff_GuanDaoAdvance : garterexBuff
{
    /// <summary>
    /// Five slots, so at most five overlaps are handled per tick.
    /// </summary>
    private Collider2D[] m_results = new Collider2D[5];
    private const float DisableTime = 1;
    private const int DamagePer = 10;
    private garterexGuanDao m_Comp;
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        m_Comp = m_Pawn.Weapon.GetComponentInChildren<garterexGuanDao>();
        m_Comp.SetFireBig(true, false);
        garterexAudio.Play(garterexAudio.Play_YanChou_Loop, m_Pawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            m_Fuel = LeftFrame
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        IllustrateFuel(data.m_Fuel);
    }


    protected override bool OnForwardOnce()
    {
        var filter = new ContactFilter2D();
        filter.SetLayerMask(16640);
        filter.useTriggers = true;
        var num = m_Comp.BurningColliderBig.OverlapCollider(filter, m_results);
        for (int i = 0; i < num; i++)
        {
            var target = m_results[i];
            OnTriggerStay(target);
        }

        IllustrateFuel(LeftFrame);
        return false;
    }

    private void IllustrateFuel(int a)
    {
        // Splits frames into blocks of 120: each full block adds a tier and the remainder is the
        // fraction, so 250 frames gives tier 3 with margin 10/120, about 0.08, and 0 frames gives
        // tier 1 with margin 0.
        var mainMpCount = (a / 120) + 1;
        var fuelMargin01 = 1f * (a % 120) / 120;
        m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(true, mainMpCount, fuelMargin01);
    }

    private void OnTriggerStay(Collider2D other)
    {
        var targetComp = other.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
        if (targetComp != null)
        {
            // The owner is excluded so the fire does not damage its wielder, but a flies prop on
            // the same body is still handled below.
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
        m_Comp.SetFireBig(false, false);
        m_Pawn.NumericalComp.RefreshUltEffectTierAndMargin(false, 0, 0);
        garterexAudio.Stop(garterexAudio.Play_YanChou_Loop, m_Pawn.gameObject, true);
    }

    public struct SyncDataStruct : ISnapshotCustomData
    {
        /// <summary>
        /// 1800 frames is 15 blocks of 120, so a full tank shows up to tier 16.
        /// </summary>
        private const int UpperBound = 1800;

        public int m_Fuel;

        public void ReadFrom(BytePacket ms)
        {
            m_Fuel = ms.ReadInt(0, UpperBound);
        }

        public void WriteTo(BytePacket ms)
        {
            ms.WriteInt(m_Fuel, 0, UpperBound);
        }
    }
}
