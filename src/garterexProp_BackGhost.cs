/*
 * A homing prop. Each step it flies toward a point half a unit above its owner and heals the owner
 * by HealCount once it is close enough. It also flips its visual to face its horizontal direction.
 * It finishes on arrival or when the owner is battle-dead, which GeneralAfterSimulate reports, and
 * Destroy spawns an explosion effect. Sync data holds only position and z rotation, because
 * velocity is recomputed from the owner's position each step.
 */
using P2p;
using UnityEngine;

public class garterexProp_BackGhost : garterexProp
{
    private Rigidbody2D _rigidbody2D;
    private bool _finished;

    // 背叛灵魂的回复量
    const int HealCount = 500;
    /// <summary>
    /// Velocity magnitude in units per second, set anew each step.
    /// </summary>
    const float Speed = 12f;

    /// <summary>
    /// Visual child whose rotation is reset and whose x scale is flipped each step.
    /// </summary>
    public Transform Pawn;
    void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }

    protected override void Setup()
    {
        
    }

    public override void GeneralForwardOnce()
    {
        // 向着主人靠近，距离0.1用来修正
        var delta = (Vector2)(Owner.transform.position + Vector3.up * 0.5f - transform.position);
        _rigidbody2D.velocity = delta.normalized * Speed;
        // The 0.1 threshold is squared distance, about 0.32 units. For example, delta (0.3, 0.1)
        // gives 0.1 and triggers the heal.
        if (delta.sqrMagnitude <= 0.1f)
        {
            Owner.GetChange(ChangeType.Heal, HealCount, Vector2.zero, Vector2.zero);
            _finished = true;
        }
        // 玩家的视觉贴图的朝向
        var t = Pawn.transform;
        // With a zero velocity x the scale stays positive.
        t.rotation = Quaternion.identity;
        t.localScale = _rigidbody2D.velocity.x < 0 ? new Vector3(-1, 1, 1) : Vector3.one;

        // 玩家死了也会直接消掉
        if (Owner.IsBattleDead)
        {
            // Checked after the heal, so an owner within range still receives the heal in the step
            // it dies.
            _finished = true;
        }
    }

    public override void Destroy()
    {
        a3EffectPool.Spawn("ExplosionBigBlack", transform.position, Quaternion.identity);
        Destroy(this.gameObject);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            _Position = transform.position,
            _Rotation = transform.eulerAngles.z
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        var syncData = (SyncDataStruct) customData;
        transform.position = syncData._Position;
        transform.eulerAngles = new Vector3(0, 0, syncData._Rotation);
    }

    public override bool GeneralAfterSimulate()
    {
        return _finished;
    }

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 _Position;
        public float _Rotation;

        public void ReadFrom(BytePacket bp)
        {
            _Position = bp.ReadVector2();
            _Rotation = bp.ReadFloat();
        }

        public void WriteTo(BytePacket bp)
        {
            bp.WriteVector2(_Position);
            bp.Write(_Rotation);
        }
    }
}
