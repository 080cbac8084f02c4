/*
 * Drives a forward stab: while active, each tick pushes the pawn along its weapon's facing and
 * circle-casts ahead of the weapon for the first body that can take hurt, knocking it away and
 * hurting it. OnAwakeBuff looks for a FengStabAdvance buff on the pawn; if one is there it spends
 * one of that buff's charges and sets m_IsAdvance, which enlarges the cast, picks the second audio
 * clip and adds two extra effects. OnDestroyBuff undoes what OnAwakeBuff turned on (cloth, weapon
 * DisableBigHurt, audio) and stops the pawn, so m_IsAdvance must stay fixed between the two calls
 * for the same clip to be stopped.
 */
using EvroVel.Tool;
using P2p;
using UnityEngine;
using Random = UnityEngine.Random;

[ConflictSolution(ConflictSolution.DiscardSelf)]
public class garterexBuff_FengStab1 : garterexBuff
{
    /// <summary>
    /// Upper frame bound handed to LerpUnclamped with LifeTimeFrame, pairing the 1..30 frame range
    /// with Damage..Combo and MinSpeed..MaxSpeed.
    /// </summary>
    public const int DynamicChangeHurt = 30;
    private const int Damage = 500;
    private const int Combo = 2000;
    private const float MinSpeed = 2.5f;
    private const float MaxSpeed = 10;
    private const float WeaponRadius = 0.25f;
    private const float MaxSpeedLimit = 10;
    /// <summary>
    /// Two slots, so the cast reports at most two hits per tick.
    /// </summary>
    private readonly RaycastHit2D[] m_Result = new RaycastHit2D[2];
    private a3EffectObject m_EffectHead;
    private a3EffectObject m_EffectPawn;
    private a3EffectObject m_EffectWeapon;
    private garterexPawn m_Pawn;
    private const float MaxDistance = 0.3f;
    private bool m_IsAdvance;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        m_Pawn.Presentation.SetCloth(true);
        var weaponTrans = m_Pawn.Weapon.transform;
        var pawnTrans = m_Pawn.transform;
        m_EffectHead = a3EffectPool.Spawn("FengStabHead", weaponTrans.position,
            Quaternion.LookRotation(weaponTrans.right), weaponTrans);
        var buff = m_Pawn.GetBuff(BuffType.FengStabAdvance) as garterexBuff_FengStabAdvance;
        if (buff != null)
        {
            var pos = weaponTrans.position;
            m_EffectPawn = a3EffectPool.Spawn("FengStabAdvancePawn", pos, Quaternion.LookRotation(
                m_Pawn.Presentation.FaceLeftOrRight ? Vector3.left : Vector3.right), pawnTrans);
            m_EffectWeapon = a3EffectPool.Spawn("FengStabAdvanceWeapon", pos,
                Quaternion.LookRotation(weaponTrans.right), weaponTrans);
            // Spends one charge; FengStabAdvance returns true from its OnForwardOnce once its
            // count drops to zero.
            buff.m_Count--;
            m_IsAdvance = true;
        }

        m_Pawn.Weapon.DisableBigHurt = true;
        garterexAudio.Play(m_IsAdvance ? garterexAudio.Play_FengZhaoLaoDing_2 : garterexAudio.Play_FengZhaoLaoDing_1, m_Pawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    protected override bool OnForwardOnce()
    {
        return TryDoCollision();
    }

    protected override void OnDestroyBuff()
    {
        m_Pawn.Presentation.SetCloth(false);
        if (m_EffectHead)
        {
            m_EffectHead.Stop(0.2f);
        }

        m_Pawn.Rigidbody.velocity = Vector3.zero;
        m_Pawn.WeaponRigidbody.angularVelocity = 0;
        m_Pawn.Weapon.DisableBigHurt = false;
        garterexAudio.Stop(m_IsAdvance?garterexAudio.Play_FengZhaoLaoDing_2:garterexAudio.Play_FengZhaoLaoDing_1,m_Pawn.gameObject,true);
    }

    private bool TryDoCollision()
    {
        var weaponTrans = m_Pawn.Weapon.transform;
        var srcRight = weaponTrans.right;
        // Reapplied every tick at MaxSpeedLimit, so the pawn keeps moving along the blade; the
        // weapon's spin is zeroed to hold the direction.
        var speed = MaxSpeedLimit;
        m_Pawn.Rigidbody.velocity = srcRight * speed;
        m_Pawn.Weapon.Rigidbody.angularVelocity = 0;

        var center = m_Pawn.Weapon.WeaponCollider.bounds.center;
        // Advance doubles the reach to 0.6 and widens the radius to 0.375; DrawGizmos repeats this
        // math and must stay in step with it.
        var maxDistance = MaxDistance * (m_IsAdvance ? 2 : 1);
        var radius = WeaponRadius * (m_IsAdvance ? 1.5f : 1);
        var length = Physics2D.CircleCastNonAlloc(center, radius, srcRight, m_Result, maxDistance, 256);
        for (int i = 0; i < length; i++)
        {
            var result = m_Result[i];
            var target = result.rigidbody;
            // Kinematic bodies, the pawn's own body and weapon, and bodies without
            // IGetChangeAndBuff are skipped; the first remaining hit is struck and ends the method
            // with true.
            if (target.isKinematic)
            {
                continue;
            }

            if (target == m_Pawn.Rigidbody ||
                target == m_Pawn.Weapon.Rigidbody)
            {
                continue;
            }

            var targetComp = target.GetComponent<IGetChangeAndBuff>();
            if (targetComp == null)
            {
                continue;
            }

            float time = LifeTimeFrame;
            var hurt = EvroVel.Tool.Utility.LerpUnclamped(time, 1, DynamicChangeHurt, Damage, Combo);
            var targetSpeed = EvroVel.Tool.Utility.LerpUnclamped(time, 1, DynamicChangeHurt, MinSpeed, MaxSpeed);
            targetComp.Rigidbody.velocity = m_Pawn.Weapon.transform.right * targetSpeed;
            targetComp.ApplyChange(ChangeType.GeneralBigHurt, (int) hurt, targetComp.GetPosition(), m_Pawn.LastVelocity);
            targetComp.ApplyBuff(BuffType.IgnoreWeaponBigHurt, 0.2f);
            m_Pawn.Weapon.TriggerVibration?.Invoke(1);
            return true;
        }

        return false;
    }

    public override void DrawGizmos()
    {
        var maxDistance = MaxDistance * (m_IsAdvance ? 2 : 1);
        var radius = WeaponRadius * (m_IsAdvance ? 1.5f : 1);
        var center = m_Pawn.Weapon.WeaponCollider.bounds.center;
        var weaponTrans = m_Pawn.Weapon.transform;
        Gizmos.DrawWireSphere(center, radius);
        Gizmos.DrawWireSphere(center + weaponTrans.right * maxDistance, radius);
    }
}
