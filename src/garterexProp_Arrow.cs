/*
 * A networked arrow. Setup reads the launch velocity and charge ratio from the creation data, and
 * trigger contacts decide how the flight ends. Complete_With sends that ending once through
 * TriggerChange, with its kind, position, direction and hit ids, then disables the collider, after
 * which GeneralAfterSimulate reports the arrow finished. GetChange turns an ending into an
 * attached or broken arrow effect plus a hit sound. The attached effect is parented to the hit
 * pawn's head, body, prop or weapon. GetSyncData and Rewind save and restore position, z rotation
 * and velocity.
 */
using System;
using EvroVel.Tool;
using P2p;
using UnityEngine;
using Utility = EvroVel.Tool.Utility;

public class garterexProp_Arrow : garterexProp
{
    #region CreateData

    /// <summary>
    /// Creation payload; ReadFrom and WriteTo must keep the same field order.
    /// </summary>
    public struct CreateDataStruct : ISnapshotCustomData
    {
        public float _Ratio01;
        public Vector2 _Velocity;

        public void ReadFrom(BytePacket bp)
        {
            _Ratio01 = bp.ReadFloat();
            _Velocity = bp.ReadVector2();
        }

        public void WriteTo(BytePacket bp)
        {
            bp.Write(_Ratio01);
            bp.WriteVector2(_Velocity);
        }
    }
    #endregion

    #region SyncData

    /// <summary>
    /// Per-snapshot state used by GetSyncData and Rewind; read and write order must match.
    /// </summary>
    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 _Position;
        public float _Rotation;
        public Vector2 _Velocity;

        public void ReadFrom(BytePacket bp)
        {
            _Position = bp.ReadVector2();
            _Rotation = bp.ReadFloat();
            _Velocity = bp.ReadVector2();
        }

        public void WriteTo(BytePacket bp)
        {
            bp.WriteVector2(_Position);
            bp.Write(_Rotation);
            bp.WriteVector2(_Velocity);
        }
    }
    #endregion

    #region ChangeData

    public struct ChangeDataStruct : ISnapshotCustomData
    {
        public CustomChangeType Type;
        public Vector2 Pos;
        public Vector2 Right;
        public int PawnInstanceId;
        public int PropInstanceId;

        public void ReadFrom(BytePacket bp)
        {
            // Type is packed as a bounded integer in [0, _End], so reader and writer must use the
            // same bounds.
            Type = (CustomChangeType)bp.ReadInt(0, (ushort)CustomChangeType._End);
            Pos = bp.ReadVector2();
            Right = bp.ReadVector2();
            PawnInstanceId = bp.ReadInt();
            // PawnInstanceId uses ReadInt and Write while PropInstanceId uses ReadInt32 and
            // WriteInt32; each pair must stay matched on both sides.
            PropInstanceId = bp.ReadInt32();
        }

        public void WriteTo(BytePacket bp)
        {
            bp.WriteInt((ushort)Type, 0, (ushort)CustomChangeType._End);
            bp.WriteVector2(Pos);
            bp.WriteVector2(Right);
            bp.Write(PawnInstanceId);
            bp.WriteInt32(PropInstanceId);
        }
    }

    /// <summary>
    /// _End only marks the upper bound for packing Type and does nothing in GetChange.
    /// </summary>
    public enum CustomChangeType
    {
        OverStay,
        OverFollowHead,
        OverFollowBody,
        OverFollowWeaponGrip,
        OverBroken,
        _End
    }
    #endregion

    public UnityEngine.ParticleSystem DelayDestroyEffect;
    public a3InkSpriterMkIIIRenderer _arrowRenderer;
    public bool LowDamage;
    public bool IgnoreWeaponCollision;
    public bool LightningBuff;
    /// <summary>
    /// Charge ratio copied from the creation data in Setup; it scales the damage in
    /// OnLayerDoAction.
    /// </summary>
    [NonSerialized]
    public float Ratio01 = 1f;
    /// <summary>
    /// Base damage before the LowDamage, same-team and ratio reductions.
    /// </summary>
    [NonSerialized]
    public int Damage = 1500;
    private Rigidbody2D _rigidbody2D;
    private Collider2D _col;
    private Vector2 _firstPos;
    /// <summary>
    /// Set by Complete_With so an arrow ends at most once, even if several colliders touch it.
    /// </summary>
    private bool _finished;

    void Awake()
    {
        // 获取组件
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _col = GetComponentInChildren<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // An arrow with a different owner breaks this one. This check comes before the isTrigger
        // filter, so it also fires when the other arrow's collider is a trigger.
        var rb = coll.attachedRigidbody;
        if (rb)
        {
            var arrow = rb.GetComponent<garterexProp_Arrow>();
            // 与其他人的弓箭相撞则折断
            if (arrow && arrow.Owner != Owner)
            {
                Complete_With(CustomChangeType.OverBroken);
                return;
            }
        }

        if (coll.isTrigger) return;

        int layer = coll.gameObject.layer;
        OnLayerDoAction(layer, coll);
    }

    /// <summary>
    /// Layers are tested in order, and any layer not listed counts as ground, so the arrow stays
    /// stuck where it hit.
    /// </summary>
    void OnLayerDoAction(int layer, Collider2D coll)
    {
        // 依次判定
        if (layer == SRLayers.GetChangeAndBuff)
        {
            // 获取变化
            var c = coll.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            // Integer division: 1500 becomes 500 with LowDamage, and 250 if the target is also on
            // the owner's team, before the ratio factor.
            int arrowDamage = Damage;
            if (LowDamage) arrowDamage /= 3;
            if (c.Team == Owner.Team) arrowDamage /= 2;

            // 出现伤害
            var ratio = Utility.Get01With(Ratio01, 0f, 1f, 0.5f, 1f);
            arrowDamage = (int) (arrowDamage * ratio);
            var hurtPos = c.GetPosition();
            // The normal points from the target toward the arrow, and the hurt point is moved 0.2
            // units along it.
            var normal = (Vector2)transform.position - hurtPos;
            Debug.Log("arrow damage " + arrowDamage + " " + Ratio01 + " " + ratio);
            c.ApplyChange(ChangeType.SmallHurt, arrowDamage, hurtPos + normal * 0.2f, normal);
            if (LightningBuff)
            {
                c.ApplyBuff(BuffType.Shock, 0.5f, null);
            }

            var pawn = c as garterexPawn;
            var prop = c as garterexProp;
            if (pawn)
            {
                var fromPart = pawn.GetHitPart((Vector2)_col.transform.position);
                // The hit part reported for the collider's position chooses between sticking in
                // the body or the head. The pawn id lets GetChange find the pawn later.
                Complete_With(fromPart == PawnPartType.Body ? CustomChangeType.OverFollowBody : CustomChangeType.OverFollowHead, pawn.InstanceId);
            }
            else if (prop)
            {
                Complete_With(CustomChangeType.OverBroken);
            }
            else
            {
                Debug.LogError("impossible!");
            }
        }
        else if (layer == SRLayers.Prop0)
        {
            var prop0 = coll.attachedRigidbody.GetComponent<garterexProp>();
            // Records both the prop owner's pawn id and the prop id, since GetChange looks the
            // prop up in that pawn's PropDic.
            Complete_With(CustomChangeType.OverFollowBody, prop0.GetOwner().InstanceId, prop0.PropInstanceId);
        }
        else if (layer == SRLayers.WeaponGripCollider)
        {
            var weapon = coll.attachedRigidbody.GetComponent<garterexWeapon>();
            // A grip hit sticks to the weapon of the pawn connected to it. A grip collider without
            // garterexWeapon breaks the arrow.
            if (weapon)
            {
                Complete_With(CustomChangeType.OverFollowWeaponGrip, weapon.ConnectPawn.InstanceId);
            }
            else
            {
                Complete_With(CustomChangeType.OverBroken);
            }
        }
        else if (layer == SRLayers.WeaponHeadCollider)
        {
            Complete_With(CustomChangeType.OverBroken);
        }
        else if (layer == SRLayers.Hud)
        {
            Complete_With(CustomChangeType.OverBroken);
        }
        // 与地面或其他道具碰撞
        else
        {
            Complete_With(CustomChangeType.OverStay);
        }
    }

    /// <summary>
    /// 塞同步, 结束箭矢
    /// </summary>
    /// <param name="endKind"></param>
    void Complete_With(CustomChangeType endKind, int hitPawnId = -1, int hitPropId = -1)
    {
        // Later contacts after the first ending are ignored.
        if (_finished) return;
        ChangeDataStruct endChange = new ChangeDataStruct()
        {
            Type = endKind,
            PawnInstanceId = hitPawnId,
            PropInstanceId = hitPropId,
            Pos = transform.position,
            Right = transform.right
        };
        TriggerChange(endChange);

        _finished = true;
        // Disabling the collider stops further trigger callbacks from this arrow.
        _col.enabled = false;
    }

    protected override void Setup()
    {
        // Owner is already set by Init, so the arrow can ignore its own owner's weapon colliders.
        if (IgnoreWeaponCollision)
        {
            Physics2D.IgnoreCollision(_col, Owner.Weapon.WeaponCollider);
            Physics2D.IgnoreCollision(_col, Owner.Weapon.GripCollider);
        }

        // CreateData must be a CreateDataStruct, or this cast throws InvalidCastException.
        var createData = (CreateDataStruct)CreateData;
        // 施加速度
        _rigidbody2D.velocity = createData._Velocity;
        Ratio01 = createData._Ratio01;
        // 记录起始位置
        _firstPos = transform.position;

        // A lightning arrow plays its own sound, a full-damage arrow the normal one, and a
        // low-damage arrow without lightning none.
        if (LightningBuff)
        {
            garterexAudio.Play("Play_DaKui_2", gameObject);
        }
        else if (!LowDamage)
        {
            garterexAudio.Play("Play_HuangLaoBing_1", gameObject);
        }
    }

    /// <summary>
    /// Flight is left entirely to the rigidbody.
    /// </summary>
    public override void GeneralForwardOnce()
    {
    }

    public override void Destroy()
    {
        if (DelayDestroyEffect)
        {
            // The effect is detached so it outlives the arrow, stops emitting, and is destroyed
            // 0.5 s later.
            var delayEffect = DelayDestroyEffect;
            delayEffect.transform.parent = null;
            delayEffect.Stop();
            Destroy(delayEffect.gameObject, 0.5f);
        }

        Destroy(this.gameObject);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct()
        {
            _Position = transform.position,
            _Rotation = transform.eulerAngles.z,
            _Velocity = _rigidbody2D.velocity
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        var syncData = (SyncDataStruct)customData;
        transform.position = syncData._Position;
        transform.eulerAngles = new Vector3(0, 0, syncData._Rotation);
        _rigidbody2D.velocity = syncData._Velocity;
    }

    public override bool GeneralAfterSimulate()
    {
        // True once Complete_With has sent an ending.
        return _finished;
    }

    public override void GetChange(ISnapshotCustomData cd)
    {
        // LowDamage arrows use the small effect variants.
        string effectName1 = LowDamage ? "AttachArrowSmall" : "AttachArrow";
        string effectName2 = LowDamage ? "BrokenArrowSmall" : "BrokenArrow";
        var changeData = (ChangeDataStruct)cd;
        switch (changeData.Type)
        {
            case CustomChangeType.OverStay:
                a3EffectPool.Spawn(effectName1, changeData.Pos, Utility.GetRotation(changeData.Right));
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.Ground, _rigidbody2D.velocity.magnitude, this.gameObject);
                break;
            case CustomChangeType.OverFollowHead:
                // Head, body and grip endings resolve PawnInstanceId through
                // GetPawnByCanonicalIndex; stay and broken endings carry -1 and never look it up.
                var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(changeData.PawnInstanceId);
                a3EffectPool.Spawn(effectName1, changeData.Pos, Utility.GetRotation(changeData.Right), pawn.Head);
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.GetChangeAndBuff, _rigidbody2D.velocity.magnitude, this.gameObject);
                break;
            case CustomChangeType.OverFollowBody:
                var pawn2 = p2pNetEntityManager.GetPawnByCanonicalIndex(changeData.PawnInstanceId);

                // -1 means the arrow hit the pawn itself. Otherwise it sticks to that pawn's prop,
                // and if the prop is no longer in PropDic only the sound plays.
                if (changeData.PropInstanceId == -1)
                {
                    a3EffectPool.Spawn(effectName1, changeData.Pos, Utility.GetRotation(changeData.Right), pawn2.Body);
                }
                else
                {
                    garterexProp prop;
                    if (pawn2.PropComp.PropDic.TryGetValue(changeData.PropInstanceId, out prop))
                    {
                        a3EffectPool.Spawn(effectName1, changeData.Pos, Utility.GetRotation(changeData.Right), prop.transform);
                    }
                }
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.GetChangeAndBuff, _rigidbody2D.velocity.magnitude, this.gameObject);
                break;
            case CustomChangeType.OverFollowWeaponGrip:
                var gripPawn = p2pNetEntityManager.GetPawnByCanonicalIndex(changeData.PawnInstanceId);

                a3EffectPool.Spawn(effectName1, changeData.Pos, Utility.GetRotation(changeData.Right), gripPawn.Weapon.transform);
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.WeaponGripCollider, _rigidbody2D.velocity.magnitude, this.gameObject);
                break;
            case CustomChangeType.OverBroken:
                a3EffectPool.Spawn(effectName2, changeData.Pos, Utility.GetRotation(changeData.Right));
                garterexWeapon.PlayWeaponHitSound(SRLayers.WeaponHeadCollider, SRLayers.WeaponHeadCollider, _rigidbody2D.velocity.magnitude, this.gameObject);
                break;
            // Values outside the enum reach default and throw.
            case CustomChangeType._End:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
