/*
 * A homing hazard that, once set up, grows in from zero scale and moves a fixed step each
 * simulation frame toward a point half a unit above the owner's rival pawn. It hurts every
 * overlapping pawn other than the owner. Only its position is snapshotted and restored on rewind.
 * GeneralAfterSimulate counts down a frame budget and returns true when it reaches zero, and
 * LifeTimeFrameEqual shortens that budget to one frame. Destroy disables the hitbox, fades the
 * visuals over half a second and then removes the object.
 */
using System;
using DG.Tweening;
using P2p;
using SpriteTrail;
using UnityEngine;
using Object = UnityEngine.Object;

public class garterexProp_Flies : garterexProp
{
    public bool Big;
    public Transform AnimatedPart;
			
    [NonSerialized]
    public int LifeTimeFrame = 600;
			
    public ParticleSystem Ps;
    private ParticleSystemRenderer mPsRenderer;
    /// <summary>
    /// Per-instance copy of the particle material, assigned to both the particle and trail
    /// renderers so the alpha fade in Destroy changes only this prop; OnDestroy releases it.
    /// </summary>
    private Material mCacheMat;
    public Collider2D Hitbox;
    public a3InkSpriterMkIIIRenderer Black;
			
    private int _mLifeTimeFrameRemainingCount;
    private const int Damage = 5;
    /// <summary>
    /// Units moved per forward step: 1/75, or 0.02 when Big, since the step is then multiplied by
    /// 1.5.
    /// </summary>
    private const float Speed = 1 / 75f;
    private static readonly int _mColor = Shader.PropertyToID("_Color");
    private float _mAppearT;

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 Position;

        public void ReadFrom(BytePacket bytePacket)
        {
            Position = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(Position);
        }
    }


    #region 初始化
    private void Awake()
    {
        mPsRenderer = Ps.GetComponent<ParticleSystemRenderer>();

        mCacheMat = Instantiate(mPsRenderer.material);
        mPsRenderer.material = mCacheMat;
        mPsRenderer.trailMaterial = mCacheMat;
    }

    private void Start(){}

    private void OnDestroy()
    {
        Destroy(mCacheMat);
    }

    private void Update()
    {
        // Rises 4 per second of general time, so the visible part reaches full scale 0.25 seconds
        // after Setup resets it to 0.
        _mAppearT = Mathf.MoveTowards(_mAppearT, 1, TimeScaleTree.GeneralDeltaTime * 4);
        AnimatedPart.localScale = Vector3.one * _mAppearT;
    }

    protected override void Setup()
    {
        _mAppearT = 0;
        _mLifeTimeFrameRemainingCount = LifeTimeFrame;

        garterexAudio.Play("Play_ChongBeiLou_Loop", gameObject);
    }

    #endregion

    #region 实时帧

    public override void GeneralForwardOnce()
    {
        var target = (Vector2)Owner.RivalPawn.Transform.position + Vector2.up * 0.5f;
        var temp = Vector2.MoveTowards(transform.position, target, Speed * (Big ? 1.5f : 1));
        transform.position = temp;
    }

    public override void Destroy()
    {
        Hitbox.gameObject.SetActive(false);
        Ps.Stop(true);
        Black.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, 0.5f, 0f, null);
        // Fades the material alpha from its current value to 0 over 0.5, the same span the delayed
        // call waits before destroying the object.
        TimeScaleDOTween.VirtualFloat(TimeScaleTree.ScaleType.General, mCacheMat.GetColor(_mColor).a, 0f, 0.5f, ChangeAlpha);
        
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 0.5f, () => Destroy(gameObject));
        garterexAudio.Stop("Play_ChongBeiLou_Loop", gameObject, true);
    }

    private void ChangeAlpha(float a)
    {
        var temp = mCacheMat.GetColor(_mColor);
        temp.a = a;
        mCacheMat.SetColor(_mColor, temp);
    }

    #endregion

    #region 快照

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            Position = transform.position
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        var temp = (SyncDataStruct)customData;
        transform.position = temp.Position;
    }
    #endregion

    #region 触发函数
    public override bool GeneralAfterSimulate()
    {
        _mLifeTimeFrameRemainingCount--;
        // Returns true only on the call that brings the count to exactly zero: with the default
        // 600, that is the 600th call after Setup.
        if (_mLifeTimeFrameRemainingCount == 0)
        {
            return true;
        }
        return false;
    }

    public void LifeTimeFrameEqual()
    {
        // The next GeneralAfterSimulate then decrements to 0 and returns true.
        _mLifeTimeFrameRemainingCount = 1;
    }

#endregion

    #region 碰撞

    private void OnTriggerStay2D(Collider2D collision)
    {
        var c = collision;
        var go = c.gameObject;
        var layer = go.layer;
        OnTriggerStayed2D(layer,c);
    }

    private void OnTriggerStayed2D(int layer, Collider2D collision)
    {
        if (layer == SRLayers.GetChangeAndBuff)
        {
            var hitTarget = collision.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            var hitPawn = hitTarget as garterexPawn;
            if (hitPawn != null)
            {
                // Only other pawns are hurt, by 5 as ContinuousHurt on every physics step they
                // keep overlapping.
                if (hitPawn.Id != Owner.Id)
                {
                    var damage = Damage;
                    hitTarget.ApplyChange(ChangeType.ContinuousHurt, damage, hitTarget.GetPosition(), Vector2.up);
                }
            }
        }
    }
    #endregion
}
