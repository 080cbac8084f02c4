/*
 * Jet push for a pawn's weapon while action 0 is held. On awake it projects the weapon's last
 * velocity onto the jet axis (minus the weapon's local X) to get a starting speed, spawns the jet
 * effect at the weapon head, pauses MP recovery and tints the weapon. Each forward step grows that
 * speed toward MaxSpeed, drives the weapon along the axis and spends 33 MP. The buff ends when MP
 * runs out, the button is released or the pawn is knocked down. While it runs, every third step
 * applies Damage and PoisonGreen to targets in the jet's particle collision. Destroy halves pawn
 * and weapon velocity and restores MP recovery and the weapon colour.
 */
using P2p;
using UnityEngine;
// 喷气
[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_JellyFishJet : garterexBuff {
    private const int MpCostPerFrame = 33;
    private float MaxSpeed = 6;
    private float VelocityChangeRate = 0.1f;
    private const float ForwardDeltaTime = 2f;
    private const int HurtPerSec = 5;

    private float m_VelocityMagnitude;
    //表现
    private static readonly Vector4 m_JetColor = new Vector4(1.7f, 1.7f, 1.7f, 1f);
    private a3EffectObject m_Effect;
    private garterexParticleCollision m_ParticleCollision;
    private garterexPawn m_Pawn;
    // 叠加buff 记录时间
    private int m_KeepBuffTimer;

    #region garterexBuff Override Methods
    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        Vector3 dir = this.m_Pawn.Weapon.transform.right; //扳手X轴
        //速度在扳手X轴上的分量
        float v = Vector2.Dot(this.m_Pawn.WeaponMovementProperty.LastVelocity, (Vector2)(-dir));
        this.m_VelocityMagnitude = v;

        this.m_Effect = a3EffectPool.Spawn("JellyFishJet", this.m_Pawn.Weapon.HeadSocket.position, Quaternion.LookRotation(dir), this.m_Pawn.Weapon.transform);
        this.m_ParticleCollision = this.m_Effect.GetComponentInChildren<garterexParticleCollision>();
        this.m_Pawn.NumericalComp.PauseMpRecovery = true;

        garterexAudio.Play("Play_ShuiMu_1", this.m_Pawn.gameObject);
        garterexAudio.Play("Play_ShuiMu_1_loop", this.m_Pawn.gameObject);
        // 武器变色
        this.m_Pawn.Weapon.WeaponInkRenderer.SetExtraMultiplier(m_JetColor);
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {
        // 如果水母喷气喷的方向与速度方向相反 削弱速度
        if (Vector2.Angle(this.m_Pawn.WeaponMovementProperty.LastVelocity, -((Vector2)(this.m_Pawn.Weapon.transform.right))) > 90 || this.m_Pawn.WeaponMovementProperty.LastVelocityMagnitude < 1) {
            this.m_VelocityMagnitude += 2 * this.VelocityChangeRate;
        } else {
            this.m_VelocityMagnitude += this.VelocityChangeRate;
        }
        this.m_VelocityMagnitude = Mathf.Clamp(this.m_VelocityMagnitude, -this.MaxSpeed, this.MaxSpeed);

        this.m_Pawn.Weapon.Rigidbody.velocity = -(Vector2)(this.m_Pawn.Weapon.transform.right) * this.m_VelocityMagnitude;
        // MP is spent before the end checks, so the step that ends the buff still costs 33 MP and
        // still sets the weapon velocity.
        this.m_Pawn.AddMp(-MpCostPerFrame);

        // 蓝没了就结束了
        if (this.m_Pawn.CurrentMp <= 0) { return true; }
        // 没有按着按键结束
        if (!this.m_Pawn.UsingAction0Stay || this.m_Pawn.CurrentStState == garterexPawn.StState.Down) { return true; }

        this.m_KeepBuffTimer++;
        if (this.m_KeepBuffTimer == 3) {
            this.m_KeepBuffTimer = 0;
            foreach (var col in this.m_ParticleCollision.GetCollidersFromTree(256)) {
                var hitTarget = col.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
                if (hitTarget == this.Owner) { continue; }
                garterexBuff_Damage.CreateDataStruct damageData = new garterexBuff_Damage.CreateDataStruct { Damage = HurtPerSec };
                hitTarget.ApplyBuff(BuffType.Damage, ForwardDeltaTime, damageData);
                hitTarget.ApplyBuff(BuffType.PoisonGreen, ForwardDeltaTime, null);
            }
        }

        return false;
    }

    protected override void OnDestroyBuff() {
        this.m_Pawn.Weapon.Rigidbody.velocity *= 0.5f;
        this.m_Pawn.Rigidbody.velocity *= 0.5f;
        this.m_Pawn.NumericalComp.PauseMpRecovery = false;
        this.m_Effect.Stop(0);
        garterexAudio.Stop("Play_ShuiMu_1_loop", this.m_Pawn.gameObject, false);

        this.m_Pawn.Weapon.WeaponInkRenderer.SetExtraMultiplier(Vector4.one);
    }
    #endregion
}
