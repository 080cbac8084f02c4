/*
 * Turns the pawn into a flying ghost: gravity and both weapon colliders are switched off, the pawn
 * moves along the weapon's right vector at a speed that builds from MinSpeed toward MaxSpeed, it
 * takes small self hurt, and two forward rays ram bodies ahead with hurt and knockback scaled by
 * the speed. When the midpoint of pawn and weapon leaves the box set by RightBound, TopBound and
 * BottomBound, both move to the opposite edge, speed drops to MinSpeed, and GhostPawn is applied
 * again with a CreateDataStruct that OnGetCustomData turns into explosions at the old position and
 * the mirrored edge. A GhostPawnAdvance buff pins the speed factor at full.
 */
using System;
using System.Collections.Generic;
using EvroVel.Tool;
using DG.Tweening;
using P2p;
using UnityEngine;

[ConflictSolution(ConflictSolution.ReplaceExist)]
public class garterexBuff_GhostPawn : garterexBuff
{
    private const int SelfHurt = 11;
    /// <summary>
    /// Time each target was last hurt by this buff, so one target is hurt at most once per
    /// InternalHurtTime.
    /// </summary>
    private readonly Dictionary<IGetChangeAndBuff, float> m_LastHurtTimes = new Dictionary<IGetChangeAndBuff, float>();
    private readonly List<Vector2> m_RayOrigins = new List<Vector2>();
    [NonSerialized] public float MaxSpeed = 15;
    [NonSerialized] public float MinSpeed = 3;
    [NonSerialized] public float Acceleration = 5;
    private float m_CurSpeed;
    private float m_Factor01;
    private garterexPawn m_Pawn;
    public float RightBound = 12.75f;
    public float TopBound = 6.75f;
    public float BottomBound = -7.5f;
    /// <summary>
    /// Created in OnAwakeBuff and destroyed in OnDestroyBuff; its rotation and scale are never
    /// changed, so its point transforms below are pure offsets from its position.
    /// </summary>
    private Transform m_Helper;
    private const int ChangeHurt = 600;
    private const int BigHurt = 1800;
    private const float ChangeSpeed = 7.5f;
    private const float BigSpeed = 15;
    private const float SlowDampMin = 0.8f;
    private const float SlowDampMax = 0.9f;
    private float m_LastHurtTime;
    private const float InternalHurtTime = 0.2f;
    private Transform m_HurtWhiteObj;
    private ParticleSystem m_WhiteComp;
    private CreateDataStruct m_Data;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        m_Pawn.Rigidbody.gravityScale = 0;
        m_Pawn.PhysicalComp.SetGravity(false);
        m_Pawn.Weapon.GripCollider.enabled = false;
        m_Pawn.Weapon.WeaponCollider.enabled = false;
        m_Helper = new GameObject("Helper").transform;
        m_CurSpeed = MinSpeed;
        m_HurtWhiteObj = m_Pawn.Weapon.transform.Find("AnimatedPart/Trail");
        m_WhiteComp = m_HurtWhiteObj.GetComponent<ParticleSystem>();
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
        m_HurtWhiteObj.gameObject.SetActive(false);
        // The trail is hidden while the new ghost data is handled and shown again by DelayFinish
        // after 0.1.
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 0.1f, DelayFinish);
        m_Data = (CreateDataStruct) a;
        a3EffectPool.Spawn("ExplosionBigBlack", m_Data.m_FarPos, Quaternion.identity);
        garterexAudio.Play(garterexAudio.Play_Ghost, m_Pawn.gameObject);
        // Only a positive m_IsOut adds the second explosion, placed on the opposite edge by moving
        // just the crossed axis inset by 0.1; leaving right at (12.8, 2) puts it at (-12.65, 2).
        if (m_Data.m_IsOut > 0)
        {
            var mirror = m_Data.m_FarPos;
            switch (m_Data.m_IsOut)
            {
                case (int) Fractionation.Up:
                    mirror.y = BottomBound + 0.1f;
                    break;
                case (int) Fractionation.Down:
                    mirror.y = TopBound - 0.1f;
                    break;
                case (int) Fractionation.Left:
                    mirror.x = RightBound - 0.1f;
                    break;
                case (int) Fractionation.Right:
                    mirror.x = -RightBound + 0.1f;
                    break;
            }

            a3EffectPool.Spawn("ExplosionBigBlack", mirror, Quaternion.identity);
        }
    }

    protected override bool OnForwardOnce()
    {
        if (m_Pawn.HasBuff(BuffType.GhostPawnAdvance))
        {
            // With the advance buff, speed is fixed at MaxSpeed * 1.8 (27 with the default 15) and
            // the factor at 1, so hurt and knockback use their top values.
            m_HurtWhiteObj.localScale = Vector3.one * 1.5f;
            m_CurSpeed = MaxSpeed * 1.8f;
            m_Factor01 = 1;
        }
        else
        {
            m_HurtWhiteObj.localScale = Vector3.one * 1.1f;
            m_CurSpeed += Acceleration * Time.fixedDeltaTime;
            // Using the speed itself as the lower bound makes this only a cap at MaxSpeed; the
            // factor maps MinSpeed..MaxSpeed onto 0..1, so with the defaults a speed of 9 gives
            // 0.5.
            m_CurSpeed = Mathf.Clamp(m_CurSpeed, m_CurSpeed, MaxSpeed);
            m_Factor01 = (m_CurSpeed - MinSpeed) / (MaxSpeed - MinSpeed);
            m_Factor01 = Mathf.Clamp01(m_Factor01);
        }

        m_Pawn.Rigidbody.velocity = m_Pawn.Weapon.transform.right * m_CurSpeed;
        m_Pawn.WeaponRigidbody.velocity = m_Pawn.Rigidbody.velocity;
        m_Pawn.PhysicalComp.WeaponSpeedDamp01 = EvroVel.Tool.Utility.Mapping(m_Factor01, 0, 1, SlowDampMin, SlowDampMax);
        // Self hurt of SelfHurt lands every tick except within InternalHurtTime after this buff
        // last hurt another target.
        if (TimeScaleTree.GeneralTimeSinceLoad - m_LastHurtTime > InternalHurtTime)
        {
            Owner.ApplyChange(ChangeType.ContinuousHurt, SelfHurt,
                Owner.GetPosition(), m_Pawn.Presentation.FaceLeftOrRight ? Vector2.right : Vector2.left);
        }

        //角色和武器的位置中点
        var mid = Vector2.Lerp(m_Pawn.GetCenter(), m_Pawn.Weapon.WeaponCollider.bounds.center, 0.5f);
        //角色和武器的位置中点是否出界
        var out_bound = 0;
        var is_out = false;
        // Each axis wraps on its own; a corner exit at (-13, 7) gives x 12.65 and y -7.4, and
        // because later checks overwrite out_bound the recorded side is Up.
        if (mid.x < -RightBound)
        {
            out_bound = (int) Fractionation.Left;
            mid.x = RightBound - 0.1f;
            is_out = true;
        }

        if (mid.x > RightBound)
        {
            out_bound = (int) Fractionation.Right;
            mid.x = -RightBound + 0.1f;
            is_out = true;
        }

        if (mid.y < BottomBound)
        {
            out_bound = (int) Fractionation.Down;
            mid.y = TopBound - 0.1f;
            is_out = true;
        }

        if (mid.y > TopBound)
        {
            out_bound = (int) Fractionation.Up;
            mid.y = BottomBound + 0.1f;
            is_out = true;
        }

        //如果出界了
        if (is_out)
        {
            // The reapplied GhostPawn carries the pre-wrap pawn position and the exit side, which
            // OnGetCustomData uses for its two explosions.
            Owner.ApplyBuff(BuffType.GhostPawn, 3600, new CreateDataStruct
            {
                m_FarPos = m_Pawn.transform.position,
                m_IsOut = out_bound,
            });
            //角色和武器的世界位置转相对位置
            Vector2 player_relative_pos = m_Helper.InverseTransformPoint(m_Pawn.transform.position);
            Vector2 weapon_relative_pos = m_Helper.InverseTransformPoint(m_Pawn.Weapon.transform.position);
            //角色和武器的位置中点就位置设置到辅助对象，这样角色和武器就不会出界了
            m_Helper.position = mid;
            //角色和武器的相对位置转格局辅助对象回去的世界位置
            Vector2 player_ori_pos = m_Helper.TransformPoint(player_relative_pos);
            Vector2 weapon_ori_pos = m_Helper.TransformPoint(weapon_relative_pos);
            //设置角色和武器实际的位置
            m_Pawn.transform.position = player_ori_pos;
            m_Pawn.Weapon.transform.position = weapon_ori_pos;
            // Speed restarts from MinSpeed after a wrap, so the factor and hurt fall to their
            // minimum unless the advance buff raises them again next tick.
            m_CurSpeed = MinSpeed;
        }
        else
        {
            m_Helper.position = mid;
        }

        Debug.DrawLine(new Vector2(-RightBound, BottomBound), new Vector2(RightBound, TopBound));

        UpdateCheck();
        return false;
    }

    protected override void OnDestroyBuff()
    {
        UnityEngine.Object.Destroy(m_Helper.gameObject);
    }

    /// <summary>
    /// Casts two parallel rays of length 2 from 0.25 ahead of the weapon's origin along its right
    /// vector, offset 0.125 either side across the blade (0.25 with the advance buff), and handles
    /// only the first target that passes the filters.
    /// </summary>
    private bool UpdateCheck()
    {
        var weaponTrans = m_Pawn.Weapon.transform;
        var srcUp = weaponTrans.up;
        var srcRight = weaponTrans.right;
        var center = weaponTrans.position + srcRight * 0.25f;
        var distance = 2f;
        m_RayOrigins.Clear();
        if (m_Pawn.HasBuff(BuffType.GhostPawnAdvance))
        {
            m_RayOrigins.Add(center + srcUp * 0.25f);
            m_RayOrigins.Add(center - srcUp * 0.25f);
        }
        else
        {
            m_RayOrigins.Add(center + srcUp * 0.125f);
            m_RayOrigins.Add(center - srcUp * 0.125f);
        }

        var targets = EvroVel.Tool.Utility.GetRayCastHitRbs(m_RayOrigins, srcRight, distance, 256, 0);
        foreach (var target in targets)
        {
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

            bool can_add_hurt = true;
            float last_add_hurt_time;
            // A target hurt less than InternalHurtTime ago gets no hurt but still ends the scan,
            // as the method returns true for it.
            if (m_LastHurtTimes.TryGetValue(targetComp, out last_add_hurt_time))
            {
                if (TimeScaleTree.GeneralTimeSinceLoad - last_add_hurt_time < InternalHurtTime)
                {
                    can_add_hurt = false;
                }
            }

            if (can_add_hurt)
            {
                // Hurt and knock speed are mapped from the 0..1 factor onto ChangeHurt..BigHurt
                // and ChangeSpeed..BigSpeed.
                var hurt = EvroVel.Tool.Utility.Mapping(m_Factor01, 0, 1, ChangeHurt, BigHurt);
                var speed = EvroVel.Tool.Utility.Mapping(m_Factor01, 0, 1, ChangeSpeed, BigSpeed);
                targetComp.Rigidbody.velocity = m_Pawn.Weapon.transform.right * speed;
                targetComp.ApplyChange(ChangeType.GeneralBigHurt, (int) hurt, targetComp.GetPosition(), m_Pawn.LastVelocity);
                m_Pawn.Weapon.TriggerVibration?.Invoke(1);
                m_LastHurtTimes[targetComp] = TimeScaleTree.GeneralTimeSinceLoad;
                m_LastHurtTime = TimeScaleTree.GeneralTimeSinceLoad;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Flips the weapon 180 degrees (270 becomes 90 after the modulo), writing the angle to both
    /// rigidbody and transform; the turn costs the owner a SmallHurt of 500 and resets speed to
    /// MinSpeed.
    /// </summary>
    public void Turn()
    {
        var rot = m_Pawn.Weapon.Rigidbody.rotation + 180;
        rot %= 360;
        m_Pawn.Weapon.Rigidbody.SetRotation(rot);
        m_Pawn.Weapon.transform.rotation = Quaternion.Euler(0, 0, rot);
        m_CurSpeed = MinSpeed;
        Owner.ApplyChange(ChangeType.SmallHurt, 500, Owner.GetPosition(), Vector2.up);
    }

    private void DelayFinish()
    {
        m_HurtWhiteObj.gameObject.SetActive(true);
    }

    public struct CreateDataStruct : ISnapshotCustomData
    {
        public Vector2 m_FarPos;
        public int m_IsOut;

        public void ReadFrom(BytePacket ms)
        {
            m_FarPos = ms.ReadVector2();
            m_IsOut = ms.ReadInt(0, 4);
        }

        public void WriteTo(BytePacket ms)
        {
            ms.WriteVector2(m_FarPos);
            ms.WriteInt(m_IsOut, 0, 4);
        }
    }
}
